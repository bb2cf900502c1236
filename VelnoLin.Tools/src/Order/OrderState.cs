namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// The state of an order. Each state is a distinct bit; the first values keep the numbers the notification and API contracts use.
    /// </summary>
    [System.Flags]
    public enum OrderState
    {
        Canceled = 1,

        /// <summary>Same value as <see cref="Canceled"/>.</summary>
        Cancelled = Canceled,

        Acquired = 2,

        Scheduled = 4,

        Accepted = 8,

        InProgress = 16,

        PartiallyAcquired = 32,

        Open = 64,

        Completed = 128,

        RetakeResume = 256,

        CancelledByError = 512,

        Closed = 1024,

        New = 2048,

        OnHold = 4096,

        Failed = 8192,

        Rejected = 16384,

        Started = 32768,

        Archived = 65536,

        Finished = 131072,

        RetakeRequested = 262144,

        Scheduling = 524288,

        Closed_ReleaseError = 1048576,

        Released = 2097152,

        ViewsetCanceled = 4194304
    }
}
