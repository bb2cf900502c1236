/*
 * Runs a callback once Trigger calls stop arriving for the throttle span. A thread-pool loop polls
 * every 100 ms and fires the callback on that pool thread when the deadline set by Trigger has
 * passed. The loop ends after Dispose sets the flag.
 */
using System;
using System.Threading;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// 最後の遅延イベントが発生してから一定時間後に、一度だけコールバックを呼び出す排他制御付きのヘルパークラスです。
    /// </summary>
    public class OrderRefreshThrottleHelper : IDisposable
    {
        readonly TimeSpan _throttleTimeSpan;
        bool _isDisposed;
        /// <summary>
        /// MaxValue means nothing is pending, and each Trigger pushes the deadline out. With a 2 s
        /// span, triggers at 0 s and 1.5 s give one callback near 3.5 s, up to about 100 ms late.
        /// </summary>
        DateTime _raiseTime = DateTime.MaxValue;

        public OrderRefreshThrottleHelper(Action callback, TimeSpan throttleTimeSpan)
        {
            _throttleTimeSpan = throttleTimeSpan;
            ThreadPool.QueueUserWorkItem(o =>
            {
                while (!_isDisposed)
                {
                    if (DateTime.Now > _raiseTime)
                    {
                        // Cleared before the callback, so a trigger while it runs stays pending.
                        lock (this)
                            _raiseTime = DateTime.MaxValue;
                        callback();
                    }
                    Thread.Sleep(100);
                }
            });
        }

        /// <summary>
        /// 一定時間後にコールバックするのを遅らせます。
        /// </summary>
        public void Trigger()
        {
            lock (this)
                _raiseTime = DateTime.Now + _throttleTimeSpan;
        }


        public void Dispose()
        {
            _isDisposed = true;
        }
    }
}
