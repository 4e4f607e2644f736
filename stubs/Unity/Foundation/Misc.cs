// Stand-in for Unity.Profiling, Unity.Properties attributes, Unity.Core.TimeData and AOT.MonoPInvokeCallback.
using System;

namespace Unity.Profiling
{
    public readonly partial struct ProfilerCategory
    {
        readonly ushort m_Id;
        public ProfilerCategory(string name) { m_Id = 0; Name = name; }
        public string Name { get; }
        public static ProfilerCategory Render => new ProfilerCategory("Render");
        public static ProfilerCategory Scripts => new ProfilerCategory("Scripts");
        public static ProfilerCategory Memory => new ProfilerCategory("Memory");
        public static ProfilerCategory Physics => new ProfilerCategory("Physics");
        public static ProfilerCategory Network => new ProfilerCategory("Network");
        public static ProfilerCategory Loading => new ProfilerCategory("Loading");
        public static ProfilerCategory Internal => new ProfilerCategory("Internal");
    }

    // No profiler runs here: markers keep their name and nothing else.
    public readonly partial struct ProfilerMarker
    {
        readonly string m_Name;
        public ProfilerMarker(string name) { m_Name = name; }
        public ProfilerMarker(ProfilerCategory category, string name) { m_Name = name; }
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
