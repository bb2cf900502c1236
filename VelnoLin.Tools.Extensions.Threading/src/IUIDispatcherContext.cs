using System;

namespace VelnoLin.Tools.Extensions.Threading.Contracts
{
    /// <summary>
    /// Runs code on the UI thread.
    /// </summary>
    public interface IUIDispatcherContext
    {
        /// <summary>
        /// True when the calling thread is not the UI thread, so UI work must be dispatched.
        /// </summary>
        bool IsDispatchRequired { get; }

        /// <summary>
        /// Runs <paramref name="action"/> on the UI thread and waits for it; on the UI thread it runs at once.
        /// </summary>
        void Invoke(Action action);

        /// <summary>
        /// Queues <paramref name="action"/> on the UI thread and returns without waiting.
        /// </summary>
        void BeginInvoke(Action action);
    }
}
