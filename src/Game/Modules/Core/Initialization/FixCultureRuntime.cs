/*
 * Sets the invariant culture on the thread that runs it before the first scene loads, so number
 * and date text are parsed and formatted the same everywhere.
 */
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Game.Modules.Core.Initialization
{
    public static class FixCultureRuntime
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void FixCulture()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }
    }
}
