using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Async;
using Xunit;

namespace Tools.Tests
{
    public class AsyncDelayedSingularExecutorTests
    {
        [Fact]
        public async Task CallsWithinTheDelay_OnlyTheLastRunsAndTheEarlierEndCanceled()
        {
            var executor = new AsyncDelayedSingularExecutor();
            var runs = new List<int>();

            // Each call within the 200 ms delay replaces the one before; the lock is there because
            // the delegates may run on other threads.
            var first = executor.ExecuteAsync(_ => { lock (runs) runs.Add(1); return Task.FromResult(1); }, 200, CancellationToken.None);
            var second = executor.ExecuteAsync(_ => { lock (runs) runs.Add(2); return Task.FromResult(2); }, 200, CancellationToken.None);
            var third = executor.ExecuteAsync(_ => { lock (runs) runs.Add(3); return Task.FromResult(3); }, 200, CancellationToken.None);

            Assert.Equal(3, await third);
            // Replaced calls end canceled, not faulted, and their delegates never run.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => first);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => second);
            Assert.Equal(new[] { 3 }, runs);
        }

        [Fact]
        public async Task NewCall_CancelsTheRunningOperationAndStartsOnlyAfterItEnded()
        {
            var executor = new AsyncDelayedSingularExecutor();
            var firstStarted = new TaskCompletionSource<bool>();
            var firstEnded = false;

            var first = executor.ExecuteAsync(async token =>
            {
                firstStarted.SetResult(true);
                try
                {
                    // Waits only until the executor cancels the token.
                    await Task.Delay(Timeout.Infinite, token);
                }
                finally
                {
                    // The delay in finally shows whether the second call waited for the first to
                    // end fully; if it started early, firstEnded would still be false.
                    await Task.Delay(50);
                    firstEnded = true;
                }
            });
            await firstStarted.Task;

            var second = executor.ExecuteAsync(_ => Task.FromResult(firstEnded));

            Assert.True(await second);
            // The first call ends canceled because Task.Delay throws when its token is canceled.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => first);
        }

        [Fact]
        public async Task CallerToken_CancelsTheQueuedOperation()
        {
            var executor = new AsyncDelayedSingularExecutor();
            var ran = false;
            using (var cts = new CancellationTokenSource())
            {
                var task = executor.ExecuteAsync(_ => { ran = true; return Task.FromResult(true); }, 200, cts.Token);
                // The caller token is canceled within the 200 ms delay, before the operation runs.
                cts.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task);
            }
            Assert.False(ran);
        }

        [Fact]
        public void CancelAndWait_EndTheQueuedOperationBeforeItRuns()
        {
            var executor = new AsyncDelayedSingularExecutor();
            var ran = false;
            var task = executor.ExecuteAsync(_ => { ran = true; return Task.FromResult(true); }, 200);

            executor.Cancel();

            // Wait returns true once nothing is queued or running.
            Assert.True(executor.Wait(Timeout.Infinite));
            // A queued operation that is canceled ends as canceled, not faulted.
            Assert.True(task.IsCanceled);
            Assert.False(ran);
        }

        [Fact]
        public void AfterDispose_ExecuteThrows()
        {
            var executor = new AsyncDelayedSingularExecutor();
            executor.Dispose();

            // Catching the call itself requires ExecuteAsync to throw at once; a faulted task
            // would leave exception null and fail the test.
            Exception exception = null;
            try
            {
                executor.ExecuteAsync(_ => Task.FromResult(true));
            }
            catch (Exception e)
            {
                exception = e;
            }

            Assert.IsType<ObjectDisposedException>(exception);
        }
    }

    public class AsyncSingularExecutorTokenTests
    {
        [Fact]
        public async Task CanceledCallerToken_EndsTheOperationCanceled()
        {
            var executor = new AsyncSingularExecutor();
            var ran = false;
            using (var cts = new CancellationTokenSource())
            {
                // The token is canceled before the call, so the operation must never start.
                cts.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(
                    () => executor.ExecuteAsync(_ => { ran = true; return Task.FromResult(true); }, cts.Token));
            }
            Assert.False(ran);
        }
    }

    public class SynchronizerTaskTests
    {
        [Fact]
        public async Task AwaitingBeforeAnyWork_WaitsUntilAttachedWorkHasRun()
        {
            var synchronizer = new SynchronizerTask();
            var awaiting = Task.Run(async () => await synchronizer);

            // Without attached work, awaiting the synchronizer must not complete even after 100
            // ms.
            await Task.Delay(100);
            Assert.False(awaiting.IsCompleted);

            var initialized = false;
            // Awaiters complete only when the attached work has finished, including its own await.
            synchronizer.RunAttached(async () =>
            {
                await Task.Delay(20);
                initialized = true;
            });

            await awaiting;
            Assert.True(initialized);
        }

        [Fact]
        public async Task Work_RunsInTheOrderItWasAttached()
        {
            var synchronizer = new SynchronizerTask();
            var order = new List<string>();

            synchronizer.RunAttached(async () =>
            {
                await Task.Delay(100);
                lock (order) order.Add("initialize");
            });
            // Work queued with RunAsync waits behind the attached work although that work takes
            // 100 ms.
            var reapply = synchronizer.RunAsync(() => { lock (order) order.Add("reapply"); });

            await reapply;
            Assert.Equal(new[] { "initialize", "reapply" }, order);
        }

        [Fact]
        public async Task FailedWork_IsPassedOnToWaitersButLaterWorkStillRuns()
        {
            var synchronizer = new SynchronizerTask();
            synchronizer.RunAttached(() => throw new InvalidOperationException("init failed"));

            // Waiters receive the original exception of the failed work.
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await synchronizer.ConfigureAwait(false));

            var ran = false;
            // Work queued after a failure still runs.
            await synchronizer.RunAsync(() => ran = true);
            Assert.True(ran);
            // Once later work has succeeded, awaiting no longer throws the earlier failure.
            await synchronizer;
        }
    }
}
