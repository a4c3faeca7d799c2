// Stand-in for Cysharp UniTask: UniTask, UniTask<T>, UniTaskVoid, UniTaskCompletionSource<T>, Delay/WaitUntil/Yield on player time, Forget, awaiting web requests.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine.Networking;
using UnityHost;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// The state behind a UniTask. Everything runs on the player loop: an awaiter's continuation is handed to
    /// Player.WaitFor, which runs it in the first frame in which the promise has completed.
    /// </summary>
    internal class Promise
    {
        bool completed;
        ExceptionDispatchInfo error;
        /// <summary>The async method's state machine (boxed once), resumed by awaiters.</summary>
        internal Action runner;

        public bool IsCompleted => completed;

        public bool TrySetCompleted()
        {
            if (completed) return false;
            // Only a flag is set here, so no continuation runs inside this call, where UniTask's
            // own source runs its waiting continuation at once; each one runs when Player.WaitFor
            // next finds the flag set.
            completed = true;
            return true;
        }

        public bool TrySetException(Exception e)
        {
            if (completed) return false;
            error = ExceptionDispatchInfo.Capture(e);
            completed = true;
            return true;
        }

        public void ThrowIfFaulted() => error?.Throw();

        /// <summary>For Forget: reports a failure (not a cancellation) once the promise completes.</summary>
        public void ReportWhenFaulted()
        {
            void Check() { if (error != null && !(error.SourceException is OperationCanceledException)) Player.Report(error.SourceException); }
            if (completed) Check();
            else Player.WaitFor(() => completed, Check);
        }

        public void OnCompleted(Action continuation) => Player.WaitFor(() => completed, continuation);
    }

    internal sealed class Promise<T> : Promise
    {
        T result;

        public bool TrySetResult(T value)
        {
            if (IsCompleted) return false;
            result = value;
            return TrySetCompleted();
        }

        /// <summary>
        /// Every call gives the same result or rethrows the same captured failure, so a task here
        /// can be awaited any number of times, where UniTask's own tasks may be awaited only once.
        /// </summary>
        public T GetResult()
        {
            ThrowIfFaulted();
            return result;
        }
    }

    /// <summary>Only the timing the app names; every continuation here runs in the player's frame.</summary>
    public enum PlayerLoopTiming { Update = 8 }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Promise promise;
        internal UniTask(Promise promise) { this.promise = promise; }

        public Awaiter GetAwaiter() => new Awaiter(promise);

        /// <summary>Counts player time, scaled by Time.timeScale unless ignoreTimeScale; ends in a later frame, never the current one.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

        /// <summary>
        /// A negative delay is not rejected: like a zero one, it ends in the next frame, where
        /// UniTask throws ArgumentOutOfRangeException for it. delayTiming is not used.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            double seconds = delayTimeSpan.TotalSeconds, elapsed = 0;
            int startFrame = Player.frameCount;
            return Poll(cancellationToken, () =>
            {
                if (Player.frameCount == startFrame) return false;
                elapsed += ignoreTimeScale ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime;
                // Unlike UniTask's exact comparison, a total that falls short of the delay by less
                // than 0.1 ms still ends it: a 500 ms delay at a deltaTime of 0.1 ends on the
                // fifth counted frame even if the summed frame times round to just under 0.5.
                return elapsed >= seconds - 1e-4;
            });
        }

        /// <summary>Checks the predicate once a frame from the next frame on.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int startFrame = Player.frameCount;
            return Poll(cancellationToken, () => Player.frameCount != startFrame && predicate());
        }

        /// <summary>Resumes in the next frame.</summary>
        public static YieldAwaitable Yield() => default;

        static UniTask Poll(CancellationToken cancellationToken, Func<bool> ready)
        {
            var promise = new Promise();
            Exception failure = null;
            Player.WaitFor(() =>
            {
                if (cancellationToken.IsCancellationRequested) { failure = new OperationCanceledException(cancellationToken); return true; }
                try { return ready(); }
                catch (Exception e) { failure = e; return true; }
            }, () =>
            {
                if (failure != null) promise.TrySetException(failure);
                else promise.TrySetCompleted();
            });
            return new UniTask(promise);
        }

        /// <summary>
        /// A failure goes to Player.Report, not to UniTaskScheduler's unobserved-exception handler
        /// as in UniTask.
        /// </summary>
        internal void ForgetCore() => promise?.ReportWhenFaulted();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise promise;
            internal Awaiter(Promise promise) { this.promise = promise; }
            public bool IsCompleted => promise == null || promise.IsCompleted;
            public void GetResult() => promise?.ThrowIfFaulted();
            public void OnCompleted(Action continuation) => promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => promise.OnCompleted(continuation);
        }
    }

    public readonly struct YieldAwaitable
    {
        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation)
            {
                int startFrame = Player.frameCount;
                Player.WaitFor(() => Player.frameCount != startFrame, continuation);
            }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Promise<T> promise;
        internal UniTask(Promise<T> promise) { this.promise = promise; }

        public Awaiter GetAwaiter() => new Awaiter(promise);

        internal void ForgetCore() => promise?.ReportWhenFaulted();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise<T> promise;
            internal Awaiter(Promise<T> promise) { this.promise = promise; }
            public bool IsCompleted => promise == null || promise.IsCompleted;
            public T GetResult() => promise == null ? default : promise.GetResult();
            public void OnCompleted(Action continuation) => promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => promise.OnCompleted(continuation);
        }
    }

    /// <summary>An async method run for its effects; its exceptions go to Player.Report.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public class UniTaskCompletionSource<T>
    {
        readonly Promise<T> promise = new Promise<T>();
        public UniTask<T> Task => new UniTask<T>(promise);
        public bool TrySetResult(T result) => promise.TrySetResult(result);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs on without being awaited; a failure is reported (Player.Report) when it happens.</summary>
        public static void Forget(this UniTask task) => task.ForgetCore();
        public static void Forget<T>(this UniTask<T> task) => task.ForgetCore();
    }

    /// <summary>What awaiting a request that ended in an HTTP or network error throws.</summary>
    public class UnityWebRequestException : Exception
    {
        /// <summary>
        /// The message is only request.error; UniTask's exception also exposes the response code,
        /// headers and text.
        /// </summary>
        public UnityWebRequestException(UnityWebRequest request) : base(request.error) { }
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>
        /// Awaiting a sent request gives the request back when it has finished; as UniTask's, an HTTP or network
        /// error throws UnityWebRequestException.
        /// </summary>
        public static UnityWebRequestAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => new UnityWebRequestAwaiter(asyncOperation);

        public readonly struct UnityWebRequestAwaiter : ICriticalNotifyCompletion
        {
            readonly UnityWebRequestAsyncOperation operation;
            internal UnityWebRequestAwaiter(UnityWebRequestAsyncOperation operation) { this.operation = operation; }
            public bool IsCompleted => operation.isDone;
            public UnityWebRequest GetResult()
            {
                if (operation.webRequest.isNetworkError || operation.webRequest.isHttpError)
                    throw new UnityWebRequestException(operation.webRequest);
                return operation.webRequest;
            }
            public void OnCompleted(Action continuation)
            {
                var op = operation;
                Player.WaitFor(() => op.isDone, continuation);
            }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    /// <summary>Resumes a state machine: boxed once, on the first await that has to wait, and shared by later awaits.</summary>
    internal static class StateMachineRunner
    {
        public static Action Get<TStateMachine>(ref TStateMachine stateMachine, Promise promise) where TStateMachine : IAsyncStateMachine
        {
            if (promise.runner == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                promise.runner = boxed.MoveNext;
            }
            return promise.runner;
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise promise;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { promise = new Promise() };
        public UniTask Task => new UniTask(promise);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => promise.TrySetCompleted();
        public void SetException(Exception exception) => promise.TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(StateMachineRunner.Get(ref stateMachine, promise));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(StateMachineRunner.Get(ref stateMachine, promise));
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        Promise<T> promise;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { promise = new Promise<T>() };
        public UniTask<T> Task => new UniTask<T>(promise);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult(T result) => promise.TrySetResult(result);
        public void SetException(Exception exception) => promise.TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(StateMachineRunner.Get(ref stateMachine, promise));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(StateMachineRunner.Get(ref stateMachine, promise));
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Promise promise;

        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { promise = new Promise() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => promise.TrySetCompleted();

        /// <summary>Nobody awaits a UniTaskVoid, so its failure is reported (a cancellation is not).</summary>
        public void SetException(Exception exception)
        {
            // The failure goes to Player.Report, where UniTask hands it to UniTaskScheduler. The
            // promise is then marked completed, not faulted, because nothing awaits it.
            if (!(exception is OperationCanceledException)) Player.Report(exception);
            promise.TrySetCompleted();
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(StateMachineRunner.Get(ref stateMachine, promise));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(StateMachineRunner.Get(ref stateMachine, promise));
    }
}

namespace Cysharp.Threading.Tasks.Triggers
{
    /// <summary>The app imports this namespace and uses nothing in it; a namespace needs a type to be importable.</summary>
    internal static class NamespacePlaceholder { }
}
