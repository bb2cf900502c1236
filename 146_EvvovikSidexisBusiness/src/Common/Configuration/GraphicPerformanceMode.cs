namespace Evvovik.Sidexis.Business.Common.Configuration
{
    /// <summary>
    /// Defines the graphic performance modes.
    /// </summary>
    public enum GraphicPerformanceMode
    {
        /// <summary>
        /// Low graphic performance.
        /// </summary>
        LOW = 0,

        /// <summary>
        /// Medium graphic performance.
        /// </summary>
        MID = 1,

        /// <summary>
        /// High graphic performance.
        /// </summary>
        HIGH = 2,
    }
}
