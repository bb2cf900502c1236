/*
 * Order source that is accepted and scheduled at once, adding a refreshable delta-time text and a
 * retake flag.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IAmbientOrderSource : IAcceptedOrderSource, IScheduledOrderSource
    {
        string DeltaTime { get; }

        bool ContinueWithRetake { get; set; }

        void RefreshDeltaTime();
    }
}
