namespace Evvovik.Api.AppServices.V2.Types.Order
{
    /// <summary>
    /// The states of an order that the app services show and set.
    /// </summary>
    public enum OrderState
    {
        Open,
        PartiallyAcquired,
        Acquired,
        Closed
    }
}
