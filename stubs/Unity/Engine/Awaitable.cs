// Stand-in for UnityEngine.Awaitable: awaitables resumed by the player loop, and their async method builders.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    [AsyncMethodBuilder(typeof(Awaitable.AwaitableAsyncMethodBuilder))]
    public partial class Awaitable
    {
        readonly object m_Lock = new object();
        bool m_Completed, m_Observed;
        ExceptionDispatchInfo m_Error;
        Action m_Continuation;
        internal IAsyncStateMachine m_Box;
        internal Action m_MoveNext;
        CancellationTokenRegistration m_Registration;

        public bool IsCompleted { get { lock (m_Lock) return m_Completed; } }

        internal void Complete(Exception error)
        {
            Action cont;
            lock (m_Lock)
            {
                if (m_Completed) return;
                m_Completed = true;
                if (error != null) m_Error = ExceptionDispatchInfo.Capture(error);
                cont = m_Continuation; m_Continuation = null;
            }
            m_Registration.Dispose();
            if (cont != null) cont();
            else if (error != null && !(error is OperationCanceledException))
                PlayerLoop.Post(() => { if (!m_Observed && m_Continuation == null) Debug.LogException(error); });
        }

        internal void OnCompleted(Action continuation)
        {
            bool now;
            lock (m_Lock) { now = m_Completed; if (!now) m_Continuation += continuation; }
            if (now) continuation();
        }

        internal void GetResultCore()
        {
            m_Observed = true;
            lock (m_Lock) if (!m_Completed) throw new InvalidOperationException("The Awaitable has not completed yet.");
            m_Error?.Throw();
        }

        internal void WatchCancellation(CancellationToken token)
        {
            if (!token.CanBeCanceled) return;
            if (token.IsCancellationRequested) { Complete(new OperationCanceledException(token)); return; }
            m_Registration = token.Register(() => PlayerLoop.Post(() => Complete(new OperationCanceledException(token))));
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static Awaitable NextFrameAsync(CancellationToken cancellationToken = default) => PlayerLoop.Schedule(PlayerLoop.s_NextFrame, cancellationToken);
        public static Awaitable EndOfFrameAsync(CancellationToken cancellationToken = default) => PlayerLoop.Schedule(PlayerLoop.s_EndOfFrame, cancellationToken);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Awaitable m_A;
            internal Awaiter(Awaitable a) { m_A = a; }
            public bool IsCompleted => m_A.IsCompleted;
            public void GetResult() => m_A.GetResultCore();
            public void OnCompleted(Action continuation) => m_A.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => m_A.OnCompleted(continuation);
        }

        public struct AwaitableAsyncMethodBuilder
        {
            Awaitable m_Task;
            /// <summary>
            /// Each call makes a new Awaitable that is never reused, so one can be awaited again
            /// after it completes, unlike Unity, which pools Awaitable instances and does not allow
            /// awaiting one more than once.
            /// </summary>
            public static AwaitableAsyncMethodBuilder Create() => new AwaitableAsyncMethodBuilder { m_Task = new Awaitable() };
            public Awaitable Task => m_Task ??= new Awaitable();
            public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
            public void SetStateMachine(IAsyncStateMachine stateMachine) { }
            public void SetResult() => Task.Complete(null);
            public void SetException(Exception exception) => Task.Complete(exception);
            public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
                => awaiter.OnCompleted(Task.MoveNextAction(ref stateMachine));
            public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
                => awaiter.UnsafeOnCompleted(Task.MoveNextAction(ref stateMachine));
        }

        internal Action MoveNextAction<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null) { m_Box = stateMachine; m_MoveNext = m_Box.MoveNext; }
            return m_MoveNext;
        }
    }
}
