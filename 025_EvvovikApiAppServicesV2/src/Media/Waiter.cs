/*
 * Blocks the caller for a set time, polling a stop flag each check interval so that Stop from
 * another thread ends the wait early.
 */
using System;
using System.Threading;

namespace Evvovik.Api.AppServices.V2.Media
{
    class Waiter
    {
        private readonly TimeSpan _waitTime;
        private readonly TimeSpan _checkTime;
        private bool _isStopped;
        private DateTime _lastEntryTime;

        public Waiter(TimeSpan waitTime, TimeSpan checkTime)
        {
            // Equal values are allowed. A 5 s wait with a 1 s check makes about five polls.
            if (checkTime > waitTime)
                throw new Exception("CheckTime must not be greater than wait time.");

            _waitTime = waitTime;
            _checkTime = checkTime;
        }

        public void Wait()
        {
            _lastEntryTime = DateTime.Now;

            while ((DateTime.Now - _lastEntryTime) < _waitTime)
            {
                // The flag is never reset, so after Stop every later Wait returns at once.
                if (_isStopped)
                    return;

                Thread.Sleep(_checkTime);
            }
        }

        public void Stop()
        {
            _isStopped = true;
        }
    }
}
