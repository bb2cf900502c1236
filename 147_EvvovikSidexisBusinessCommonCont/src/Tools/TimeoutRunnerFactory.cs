/*
 * Creates TimeoutRunner instances and records each one in a WeakList so they can be shut down in
 * two phases. BeginStopNotificationAndEvents copies the tracked runners into a disposal list and
 * starts disposing each of them. EndStopNotificationAndEvents then finishes disposal for that
 * list. Begin must run first, because End walks only what Begin queued.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Tools
{
    public class TimeoutRunnerFactory : ISupportShutdown
    {
        private readonly WeakList<TimeoutRunner> _instances = new();
        private readonly List<TimeoutRunner> _instancesWaitingForDisposal = new();

        public TimeoutRunner Create(Action action, int period, int absPeriod = -1)
        {
            var result = new TimeoutRunner(action, period, absPeriod);
            // Only runners made through this method are tracked, so a TimeoutRunner built
            // elsewhere is never disposed at shutdown.
            _instances.Add(result);
            return result;
        }

        public void BeginStopNotificationAndEvents()
        {
            // Enqueue for shutdown
            _instancesWaitingForDisposal.AddRange(_instances);

            // We begin the shutdown.
            foreach (var instance in _instancesWaitingForDisposal)
            {
                instance.BeginDispose();
            }
        }

        public void EndStopNotificationAndEvents()
        {
            foreach (var instance in _instancesWaitingForDisposal)
            {
                instance.EndDispose();
            }
        }
    }
}
