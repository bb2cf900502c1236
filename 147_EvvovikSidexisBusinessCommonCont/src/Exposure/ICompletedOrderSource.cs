namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    /// <summary>
    /// Last stage of an order source: the exposure is finished, no further transition follows.
    /// </summary>
    public interface ICompletedOrderSource : IOrderSource
    {
    }
}
