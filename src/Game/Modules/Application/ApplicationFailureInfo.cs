/*
 * Holds the category, message and exception of a failed session operation inside ApplicationState.
 */
using System;
using Unity.NetCode;

namespace Game.Modules.Application
{
    public record ApplicationFailureInfo
    {
        public ApplicationFailureCategory Category { get; init; }
        public string Message { get; init; }
        public Exception Exception { get; init; }
    }
}
