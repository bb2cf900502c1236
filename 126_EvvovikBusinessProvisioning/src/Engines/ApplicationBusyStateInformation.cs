namespace Evvovik.Business.Provisioning.Engines
{
    /// <summary>
    /// Tells an <see cref="IObservableAppShutdown"/> subscriber whether the application is busy and so must not be shut down.
    /// </summary>
    public class ApplicationBusyStateInformation
    {
        public bool IsBusy { get; set; }

        public string LocalizedSubscriberInformation { get; set; }

        public string LocalizedSubscriptionIntention { get; set; }
    }
}
