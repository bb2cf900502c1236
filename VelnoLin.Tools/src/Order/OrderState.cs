namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// The state of an order. The first values keep the numbers the notification and API contracts use.
    /// </summary>
    public enum OrderState
    {
        Scheduled = 4,
        Accepted = 8,
        InProgress = 16,
        Completed = 128,
        RetakeResume = 256,
        CancelledByError = 512,
        Acquired = 1,
        Closed = 2,
        Closed_ReleaseError = 32,
        Finished = 64,
        Open = 1024,
        PartiallyAcquired = 2048,
        Released = 4096,
        RetakeRequested = 8192,
        Scheduling = 16384,
        Started = 32768,
        ViewsetCanceled = 65536
    }
}
