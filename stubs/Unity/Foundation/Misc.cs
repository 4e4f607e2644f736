// Stand-in for Unity.Profiling markers, Unity.Properties attributes, Unity.Core.TimeData and AOT.MonoPInvokeCallback.
using System;

namespace Unity.Profiling
{
    // No profiler runs here: markers keep their name and nothing else.
    public readonly partial struct ProfilerMarker
    {
        readonly string m_Name;
        public ProfilerMarker(string name) { m_Name = name; }
        public void Begin() { }
        public void End() { }
    }
}

namespace Unity.Properties
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class CreatePropertyAttribute : Attribute { }
}

namespace Unity.Core
{
    public readonly partial struct TimeData
    {
        public readonly double ElapsedTime;
        public readonly float DeltaTime;
        public TimeData(double elapsedTime, float deltaTime) { ElapsedTime = elapsedTime; DeltaTime = deltaTime; }
        public override string ToString() => $"TimeData(ElapsedTime: {ElapsedTime}, DeltaTime: {DeltaTime})";
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { this.type = type; }
        public Type type { get; }
    }
}
