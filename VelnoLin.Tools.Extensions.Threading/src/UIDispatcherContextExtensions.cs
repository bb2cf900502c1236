using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VelnoLin.Tools.Extensions.Threading.Contracts
{
    public static class UIDispatcherContextExtensions
    {
        /// <summary>
        /// True if <paramref name="thread"/> is the calling thread and that is the context's UI
        /// thread. Only the calling thread can be recognized, so any other thread gives false.
        /// </summary>
        public static bool IsUIThread(this IUIDispatcherContext dispatcherContext, Thread thread)
        {
            return ReferenceEquals(thread, Thread.CurrentThread) && !dispatcherContext.IsDispatchRequired;
        }

        /// <summary>
        /// Awaiting the result continues on the context's UI thread: at once when already there,
        /// else queued through <see cref="IUIDispatcherContext.BeginInvoke"/>. The await gives the
        /// UI thread.
        /// </summary>
        public static UIThreadAwaitable SynchronizeWithUIThreadOrAsync(this IUIDispatcherContext dispatcherContext)
        {
            return new UIThreadAwaitable(dispatcherContext ?? throw new ArgumentNullException(nameof(dispatcherContext)));
        }
    }

    /// <summary>
    /// The awaitable of <see cref="UIDispatcherContextExtensions.SynchronizeWithUIThreadOrAsync"/>.
    /// </summary>
    public readonly struct UIThreadAwaitable : INotifyCompletion
    {
        private readonly IUIDispatcherContext _dispatcherContext;

        public UIThreadAwaitable(IUIDispatcherContext dispatcherContext)
        {
            _dispatcherContext = dispatcherContext;
        }

        public UIThreadAwaitable GetAwaiter() => this;

        public bool IsCompleted => !_dispatcherContext.IsDispatchRequired;

        public void OnCompleted(Action continuation) => _dispatcherContext.BeginInvoke(continuation);

        public Thread GetResult() => Thread.CurrentThread;
    }
}
