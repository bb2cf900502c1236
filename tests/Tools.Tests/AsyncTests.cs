using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions;
using Xunit;

namespace Tools.Tests
{
    public class AsyncTests
    {
        private static async Task<string> EchoAsync(string value, CancellationToken cancellationToken)
        {
            // Task.Yield makes the task complete after a real suspension, so the synchronous call
            // is tested on unfinished work.
            await Task.Yield();
            return value + "!";
        }

        private static async Task<int> FailAsync(CancellationToken cancellationToken)
        {
            await Task.Yield();
            // The exception is thrown after the yield, so it arrives through the task and not from
            // the call itself.
            throw new InvalidOperationException("service failed");
        }

        [Fact]
        public void CallSynchronous_PassesTheArgumentAndReturnsTheResult()
        {
            Assert.Equal("role!", AsyncExtensions.CallSynchronous<string, string>(EchoAsync, "role", default(CancellationToken)));
        }

        [Fact]
        public void CallSynchronous_RethrowsTheOriginalException()
        {
            // The original exception type is expected, not an AggregateException wrapping it.
            var exception = Assert.Throws<InvalidOperationException>(() => AsyncExtensions.CallSynchronous<int>(FailAsync, default(CancellationToken)));
            Assert.Equal("service failed", exception.Message);
        }

        [Fact]
        public void CallSynchronous_ExtensionWithThreeArguments_PassesThemInOrder()
        {
            var call = new Func<string, bool, bool, CancellationToken, Task<string>>((a, b, c, ct) => Task.FromResult($"{a}|{b}|{c}"));
            // The arguments arrive in order; the bools are formatted as "True" and "False".
            Assert.Equal("x|True|False", call.CallSynchronous("x", true, false));
        }

        [Fact]
        public void WaitAndUnwrapException_UnwrapsTheFault()
        {
            var task = Task.Run(() => throw new ArgumentException("bad"));
            Assert.Throws<ArgumentException>(() => task.WaitAndUnwrapException());
        }

        [Fact]
        public void WaitAndUnwrapException_WithTimeout_ThrowsTimeoutWhenNotDone()
        {
            var never = new TaskCompletionSource<bool>().Task;
            // The task never completes, so only the 50 ms timeout can end the wait.
            Assert.Throws<TimeoutException>(() => never.WaitAndUnwrapException(50, CancellationToken.None));
        }

        [Fact]
        public async Task RunObserved_SwallowsTheFault()
        {
            var faulted = Task.Run(() => throw new InvalidOperationException("lost"));
            // Awaiting RunObserved completes without rethrowing, while the task itself stays
            // faulted.
            await faulted.RunObserved(false);
            Assert.True(faulted.IsFaulted);
        }
    }
}
