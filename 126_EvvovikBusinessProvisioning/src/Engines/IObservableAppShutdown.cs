/*
 * Lets a caller subscribe to application busy-state information, giving localized text about who
 * is subscribing and why.
 */
using System;

namespace Evvovik.Business.Provisioning.Engines
{
    public interface IObservableAppShutdown
    {
        IDisposable Subscribe(string localizedSubscriberInformation, string localizedSubscriptionIntention,
            IObserver<ApplicationBusyStateInformation> observer);
    }
}
