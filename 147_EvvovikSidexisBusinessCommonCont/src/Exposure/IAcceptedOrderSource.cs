namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    /// <summary>
    /// Accepted state. StartExposure moves the order to in progress, and ReleaseOrder returns it to
    /// scheduled.
    /// </summary>
    public interface IAcceptedOrderSource : IOrderSource
    {
        /// <summary>
        /// A user action "Exposure"
        /// </summary>
        IInProgressOrderSource StartExposure();

        /// <summary>
        /// A user action "Release"
        /// </summary>
        IScheduledOrderSource ReleaseOrder();
    }
}
