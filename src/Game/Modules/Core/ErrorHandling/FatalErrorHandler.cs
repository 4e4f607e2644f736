/*
 * Reports an unrecoverable exception once: the first call logs it, shows a native error dialog and
 * then ends the process at once. A static flag, swapped atomically, makes any later or concurrent
 * call return without doing anything. Unity clears the flag at subsystem registration.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

namespace Game.Modules.Core.ErrorHandling
{
    public static class FatalErrorHandler
    {
        private const string Title = "Fatal Error";
        private const string Message = "We're sorry, but an unrecoverable error has occurred.\n\n" +
                                       "The game must close.\n" +
                                       "Please check the game logs for more information.";

        private static int _triggered;

        [DllImport("user32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBox(IntPtr owner, string text, string caption, uint type);

        /// <summary>
        /// Runs before scenes load, so a flag left at 1 by an earlier play session in the same
        /// domain does not silence the next fatal error.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Reset()
        {
            _triggered = 0;
        }

        public static void Handle(Exception exception)
        {
            // Writes 1 and returns the old value, so only the first caller ever sees 0 and goes
            // on.
            if (Interlocked.Exchange(ref _triggered, 1) != 0)
                return;

            UnityEngine.Debug.LogException(exception);
            try
            {
                MessageBox(IntPtr.Zero, Message, Title, 0x00000010u | 0x00010000u | 0x00040000u);
            }
            finally
            {
                // Sits in finally so the process still terminates if the native dialog call
                // throws.
                Environment.FailFast("An unrecoverable error has occurred.", exception);
            }
        }
    }
}
