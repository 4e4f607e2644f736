// Stand-in for Unity.Jobs (+ LowLevel.Unsafe): job handles and job interfaces. Jobs run at once on the calling thread.
using System;
using Unity.Collections;

namespace Unity.Jobs
{
    public partial struct JobHandle : IEquatable<JobHandle>
    {
        internal ulong jobGroup;
        public readonly bool Equals(JobHandle o) => jobGroup == o.jobGroup;
        public override readonly bool Equals(object o) => o is JobHandle h && Equals(h);
        public override readonly int GetHashCode() => jobGroup.GetHashCode();
    }
}

namespace Unity.Jobs.LowLevel.Unsafe
{
    public static partial class JobsUtility
    {
    }
}
