/*
 * Running exposure state: aborting returns the accepted state and finishing yields the completed
 * state.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IInProgressOrderSource : IOrderSource
    {
        IAcceptedOrderSource AbortExposure();

        ICompletedOrderSource FinishExposure();
    }
}
