/*
 * Gives a current T and a Changed event carrying a T.
 */
using System;

namespace Game.Modules.Core.State
{
    public interface IStateProvider<out T>
    {
        T Current { get; }
        event Action<T> Changed;
    }
}
