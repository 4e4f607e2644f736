// Stand-in for Unity.Jobs (+ LowLevel.Unsafe): job handles and job interfaces. Jobs run at once on the calling thread.
using System;
using Unity.Collections;

namespace Unity.Jobs
{
    public partial struct JobHandle : IEquatable<JobHandle>
    {
        internal ulong jobGroup;
        public void Complete() { }
        public readonly bool IsCompleted => true;
        public static void CompleteAll(ref JobHandle a, ref JobHandle b) { }
        public static void CompleteAll(NativeArray<JobHandle> jobs) { }
        public static JobHandle CombineDependencies(JobHandle a, JobHandle b) => default;
        public static JobHandle CombineDependencies(JobHandle a, JobHandle b, JobHandle c) => default;
        public static JobHandle CombineDependencies(NativeArray<JobHandle> jobs) => default;
        public static void ScheduleBatchedJobs() { }
        public static bool CheckFenceIsDependencyOrDidSyncFence(JobHandle a, JobHandle b) => true;
        public readonly bool Equals(JobHandle o) => jobGroup == o.jobGroup;
        public override readonly bool Equals(object o) => o is JobHandle h && Equals(h);
        public override readonly int GetHashCode() => jobGroup.GetHashCode();
    }

    public interface IJob { void Execute(); }
    public interface IJobParallelFor { void Execute(int index); }
    public interface IJobFor { void Execute(int index); }

    public static partial class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob { jobData.Execute(); return default; }
        public static void Run<T>(this T jobData) where T : struct, IJob => jobData.Execute();
    }
    public static partial class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor { for (int i = 0; i < arrayLength; i++) jobData.Execute(i); return default; }
        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor { for (int i = 0; i < arrayLength; i++) jobData.Execute(i); }
    }
    public static partial class IJobForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, JobHandle dependency) where T : struct, IJobFor { for (int i = 0; i < arrayLength; i++) jobData.Execute(i); return default; }
        public static JobHandle ScheduleParallel<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependency) where T : struct, IJobFor => Schedule(jobData, arrayLength, dependency);
        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobFor { for (int i = 0; i < arrayLength; i++) jobData.Execute(i); }
    }
}

namespace Unity.Jobs.LowLevel.Unsafe
{
    public static partial class JobsUtility
    {
        public const int MaxJobThreadCount = 128;
        public const int CacheLineSize = 64;
        public static int JobWorkerCount => 0;
        public static int JobWorkerMaximumCount => 0;
        public static int ThreadIndex => 0;
        public static int ThreadIndexCount => 1;
        public static bool IsExecutingJob => false;
        public static bool JobDebuggerEnabled { get; set; }
        public static bool JobCompilerEnabled { get; set; }
    }
}
