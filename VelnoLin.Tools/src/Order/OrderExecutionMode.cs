namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// How an order is executed. Manual and Automatic keep the numbers the order serializer reads (wire 1 and 2).
    /// </summary>
    public enum OrderExecutionMode
    {
        Manual = 0,

        Automatic = 1,

        Acquisition = 2,

        Saved = 3,

        Temporary = 4,

        Standby = 5,

        ExposureRequired = 6,

        Single = 7,

        AllOrNothing = 8,

        AtomicWrite = 9,

        TimestampUpload = 10,

        Backward = 11,

        Forward = 12,

        Queue = 13,

        Immediate = 14,

        Server = 15
    }
}
