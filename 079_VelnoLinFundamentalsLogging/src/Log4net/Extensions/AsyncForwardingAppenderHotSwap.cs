/*
 * Buffers log events in memory and forwards them to the attached appenders on a background thread,
 * which swaps two lists under a lock. Each append fixes the event's volatile fields, applies the
 * growth limit and queues it, waking the thread only when the queue was empty. ActivateOptions
 * stops any running thread and starts a new one. Stopping queues a null marker that bypasses the
 * limit, then joins the thread; the lists, lock and waiter outlive a stop, so events still queued
 * are delivered first after the next start.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Core;

namespace VelnoLin.Fundamentals.Logging.Log4net.Extensions
{
    public class AsyncForwardingAppenderHotSwap : ForwardingAppender
    {
        private GrowType _growType;
        private int _growLimit;
        private FixFlags _fixFlags;
        /// <summary>
        /// Receives new events under _asyncFlushLocker; the flush thread swaps it with
        /// _flushingCollection, so appenders never touch the list being forwarded.
        /// </summary>
        private List<LoggingEvent> _currentCollection;
        /// <summary>
        /// Touched outside the lock only by the flush thread, which iterates and clears it after
        /// each swap.
        /// </summary>
        private List<LoggingEvent> _flushingCollection;
        private AutoResetEvent _asyncFlushWaiter;
        private object _asyncFlushLocker;
        private Thread _asyncFlushThread;
        private bool _flushingStarted;
        /// <summary>
        /// Makes the overflow error report once per overflow episode instead of once per dropped
        /// event.
        /// </summary>
        private bool _overflowError;

        public AsyncForwardingAppenderHotSwap()
        {
            // With this default, a reported overflow clears once the two lists hold 1,500,000
            // events or fewer.
            _growLimit = 3000000;
            // Events are forwarded later on another thread, so these fields are captured at append
            // time, while the caller's context still exists.
            _fixFlags = FixFlags.Message | FixFlags.ThreadName | FixFlags.Exception;

            ErrorHandler = new AsyncErrorHandler(this);
        }

        public GrowType GrowType
        {
            get { return _growType; }
            set { _growType = value; }
        }

        public int GrowLimit
        {
            get { return _growLimit; }
            // Clamped so the limit is at least 1: 0 or -5 become 1.
            set { _growLimit = Math.Max(1, value); }
        }

        public virtual FixFlags Fix
        {
            get { return _fixFlags; }
            set { _fixFlags = value; }
        }

        private void AppendInternal(LoggingEvent loggingEvent, bool force)
        {
            // The null stop marker has nothing to fix, but it is still queued.
            if (loggingEvent != null)
                loggingEvent.Fix = Fix;

            bool signalFlushingThread = false;
            object locker = _asyncFlushLocker;
            bool lockTaken = false;

            try
            {
                // Monitor is reentrant, so the ErrorHandler call below can re-enter this method on
                // the same thread while the lock is held.
                Monitor.Enter(locker, ref lockTaken);

                // Forced entries (the stop marker and error-handler events) skip the limit check,
                // so they are queued even when the buffer is full.
                if (!force)
                {
                    // Check overflow
                    var allEventsCount = _currentCollection.Count +
                                         _flushingCollection.Count;

                    if (_growType == GrowType.Skip)
                    {
                        if (allEventsCount >= _growLimit)
                        {
                            // Skipping silently
                            return;
                        }
                    }
                    else if (_growType == default(GrowType))
                    {
                        // Hysteresis: with limit 10, an error raised at 10 queued events is
                        // re-armed only once the count falls to 5 or below.
                        if (_overflowError && allEventsCount <= _growLimit / 2)
                        {
                            _overflowError = false;
                        }

                        // Limit reached, we should remove excess entries
                        if (allEventsCount >= _growLimit)
                        {
                            // We should drop some events
                            if (!_overflowError)
                            {
                                // This will also write an error to _that_ logger
                                ErrorHandler.Error("Asynchronous buffer limit met (" +
                                    _growLimit.ToString() + "). Some logging events were skipped!");
                                _overflowError = true;
                            }
                            // Else: skipping silently
                            return;
                        }
                    }
                }

                // The waiter is signalled only on the empty-to-non-empty transition; while the
                // list already holds events, a signal is still pending or the thread has yet to
                // swap.
                if (_currentCollection.Count == 0)
                    signalFlushingThread = true;

                _currentCollection.Add(loggingEvent);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(locker);
            }

            // Signal event
            if (signalFlushingThread)
                _asyncFlushWaiter.Set();
        }

        private void StartFlushing()
        {
            // Guards against a second flush thread sharing the same lists.
            if (_flushingStarted)
                throw new InvalidOperationException(
                    "Asynchronous flushing is already started!");

            // The lock, waiter and lists are created only on the first start, so a restart reuses
            // the queue and keeps events added while stopped.
            if (_asyncFlushLocker == null)
            {
                _asyncFlushWaiter = new AutoResetEvent(false);
                _asyncFlushLocker = new object();
                _currentCollection = new List<LoggingEvent>();
                _flushingCollection = new List<LoggingEvent>();
            }
            var thread = new Thread(FlushThreadMethod);
            thread.Name = Name;
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Lowest;
            _asyncFlushThread = thread;
            thread.Start();

            _flushingStarted = true;
            _overflowError = false;
        }

        private void StopFlushing()
        {
            // Resetting flushing
            if (!_flushingStarted)
                return;

            // The forced null marker goes to the end of the queue, so every event queued before it
            // is forwarded before Join returns.
            AppendInternal(null, true);
            _asyncFlushThread.Join();

            _asyncFlushThread = null;
            // Queues, lock and waiter are kept so appends from other threads keep queueing and
            // the next start delivers them.
            _flushingStarted = false;
            _overflowError = false;
        }

        private void FlushThreadMethod()
        {
            bool flushComplete = false;

            while (true)
            {
                // The loop swaps first and waits last, so a new thread forwards leftover events at
                // once without waiting for a signal.
                object locker = _asyncFlushLocker;
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(locker, ref lockTaken);

                    // Replacing collections while the lock is taken
                    Swap(ref _currentCollection, ref _flushingCollection);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(locker);
                }

                foreach (var evt in _flushingCollection)
                {
                    // A null entry is the stop marker queued by StopFlushing; events queued after
                    // it in the same batch are put back in the queue and the thread exits.
                    if (evt == null)
                    {
                        flushComplete = true;
                        break;
                    }
                    base.Append(evt);
                }

                // Example: batch [a, b, null, c] forwards a and b, removes the first three
                // entries, and puts c ahead of anything queued since the swap.
                if (flushComplete)
                {
                    // Events queued behind the stop marker go back to the front of the queue so
                    // the next start delivers them.
                    _flushingCollection.RemoveRange(0, _flushingCollection.IndexOf(null) + 1);
                    lock (locker)
                        _currentCollection.InsertRange(0, _flushingCollection);
                }

                // Clearing leaves an empty list that becomes the next append target on the
                // following swap.
                _flushingCollection.Clear();

                if (flushComplete)
                    return;

                // AutoResetEvent holds a Set made while forwarding, so events queued during a
                // batch are picked up without a lost wake-up.
                _asyncFlushWaiter.WaitOne();
            }
        }

        private static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Stopping first forwards the queued events while the attached appenders are still in
        /// place for base.OnClose.
        /// </summary>
        protected override void OnClose()
        {
            // Stopping asynchronous flush thread
            StopFlushing();

            base.OnClose();
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            if (loggingEvent == null)
                return;

            AppendInternal(loggingEvent, false);
        }

        protected override void Append(LoggingEvent[] loggingEvents)
        {
            // Each element goes through the single-event path, so nulls are dropped and every
            // event counts against the limit on its own.
            foreach (LoggingEvent evt in loggingEvents)
                Append(evt);
        }

        /// <summary>
        /// This method is called after loaded from xml, etc.
        /// </summary>
        public override void ActivateOptions()
        {
            // First stopping any existing asynchronous flushing
            StopFlushing();

            // Events appended between the stop and the start stay in the shared queue and are
            // delivered by the new thread.
            base.ActivateOptions();

            // Now we should start flushing the logging events asynchronously
            StartFlushing();
        }

        /// <summary>
        /// Turns appender errors into Error-level events on this appender's own queue, named after
        /// the appender, so they reach the attached appenders through the flush thread.
        /// </summary>
        private class AsyncErrorHandler : IErrorHandler
        {
            private readonly AsyncForwardingAppenderHotSwap _asyncLogger;

            public AsyncErrorHandler(AsyncForwardingAppenderHotSwap asyncLogger)
            {
                _asyncLogger = asyncLogger;
            }

            public void Error(string message, Exception e, ErrorCode errorCode)
            {
                // Writing an error to parent logging machine
                _asyncLogger.AppendInternal(
                    new LoggingEvent(typeof(AsyncForwardingAppenderHotSwap), null,
                    _asyncLogger.Name, Level.Error, message, e),
                    true);
            }

            public void Error(string message, Exception e)
            {
                // Writing an error to parent logging machine
                _asyncLogger.AppendInternal(
                    new LoggingEvent(typeof(AsyncForwardingAppenderHotSwap), null,
                    _asyncLogger.Name, Level.Error, message, e),
                    true);
            }

            public void Error(string message)
            {
                // Writing an error to parent logging machine
                _asyncLogger.AppendInternal(
                    new LoggingEvent(typeof(AsyncForwardingAppenderHotSwap), null,
                    _asyncLogger.Name, Level.Error, message, null),
                    true);
            }
        }
    }
}
