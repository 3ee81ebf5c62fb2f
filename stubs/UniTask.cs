// Plain stand-in for UniTask, not the library: awaitable tasks that resume on the engine's frame loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task Task;
        internal UniTask(Task task) => Task = task;
        public TaskAwaiter GetAwaiter() => Task.GetAwaiter();

        static UniTask Until(Func<bool> done, CancellationToken token)
        {
            var source = new TaskCompletionSource();
            Engine.Waiters.Add(() =>
                token.IsCancellationRequested ? source.TrySetCanceled(token) : done() && source.TrySetResult());
            return new UniTask(source.Task);
        }

        /// <summary>
        /// The timing argument is ignored here: every yield resumes after the stub engine's Update
        /// pass, not at a chosen player-loop stage as in UniTask.
        /// </summary>
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken = default) => Until(() => true, cancellationToken);

        /// <summary>
        /// ignoreTimeScale is ignored here and the wait always follows Time.time, whereas UniTask
        /// waits in unscaled time when it is true.
        /// </summary>
        public static UniTask Delay(TimeSpan delay, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
        {
            float end = Time.time + (float)delay.TotalSeconds;
            return Until(() => Time.time >= end - 1e-4f, cancellationToken);
        }

        public static UniTask WaitWhile(Func<bool> predicate, CancellationToken cancellationToken = default) => Until(() => !predicate(), cancellationToken);
    }

    [AsyncMethodBuilder(typeof(UniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public struct UniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder _builder;
        public static UniTaskMethodBuilder Create() => new() { _builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Runs a fire-and-forget method; a failure other than cancellation is printed.</summary>
    public struct UniTaskVoidMethodBuilder
    {
        UniTaskMethodBuilder _builder;
        public static UniTaskVoidMethodBuilder Create() => new() { _builder = UniTaskMethodBuilder.Create() };
        public UniTaskVoid Task
        {
            get
            {
                _builder.Task.Task.ContinueWith(t => Debug.Log(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
                return default;
            }
        }
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskExtensions
    {
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour component) => component.destroyCancellationToken;
    }
}
