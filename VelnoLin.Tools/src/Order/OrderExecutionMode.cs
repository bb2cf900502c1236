namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// How an order is executed. AutoAccept and Manual keep the numbers of the API contract.
    /// </summary>
    public enum OrderExecutionMode
    {
        AutoAccept = 0,
        Manual = 1,
        Acquisition = 2,
        Immediate = 3,
        Queue = 4,
        Saved = 5,
        Server = 6,
        Temporary = 7
    }
}
