// Stand-in for UniTask (Cysharp.Threading.Tasks): async methods that return UniTask, awaiting them,
// Yield to the next frame of Engine.cs, and Forget.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task task;

        internal UniTask(Task task)
        {
            this.task = task;
        }

        public Awaiter GetAwaiter() => new Awaiter(task);

        /// <summary>
        /// Lets the task run; its exception, if any, goes to Debug.
        /// </summary>
        public void Forget() => task.ContinueWith(t => Debug.Log(t.Exception.InnerException),
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);

        public static YieldAwaitable Yield() => new YieldAwaitable();

        /// <summary>
        /// Resumes on the thread that completes the task, which is the frame loop's.
        /// </summary>
        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly Task task;

            internal Awaiter(Task task)
            {
                this.task = task;
            }

            public bool IsCompleted => task.IsCompleted;
            public void GetResult() => task.GetAwaiter().GetResult();

            public void OnCompleted(Action continuation) => task.ContinueWith(_ => continuation(),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }

    public readonly struct YieldAwaitable : INotifyCompletion
    {
        public YieldAwaitable GetAwaiter() => this;
        public bool IsCompleted => false;
        public void OnCompleted(Action continuation) => Engine.OnNextFrame(continuation);

        public void GetResult()
        {
        }
    }

    public struct UniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder builder;

        public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
