namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// The scan mode of an order; Standard is zero, so an unset value reads as Standard. The first six keep the numbers the order serializer reads (wire 1 to 6).
    /// </summary>
    public enum ScanMode
    {
        Standard = 0,

        Fast = 1,

        HighResolution = 2,

        LowDose = 3,

        Sequence = 4,

        Custom = 5,

        ShortcutMode = 6,

        Files = 7,

        Folders = 8,

        Recursive = 9,

        Undefined = 10,

        Other = 11,

        DeepSync = 12,

        ConfirmedOnly = 13,

        ConfirmedAndPending = 14,

        ConfirmedAndPendingAndMempool = 15,

        PendingOnly = 16,

        PendingAndMempool = 17,

        MempoolOnly = 18
    }
}
