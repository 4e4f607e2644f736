using System;
using UnityEngine;

namespace Game.Modules
{
    public static class AwaitableExtensions
    {
        /// <summary>
        /// Runs the awaitable to its end without making the caller wait, logging any exception.
        /// </summary>
        public static async void LogExceptionsAndForget(this Awaitable awaitable)
        {
            try
            {
                await awaitable;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
