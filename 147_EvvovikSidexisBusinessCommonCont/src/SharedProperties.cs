namespace Evvovik.Sidexis.Business.Common.Contracts
{
    /// <summary>
    /// Sizes shared by the layouts of the media workspaces and the reports.
    /// </summary>
    public static class SharedProperties
    {
        /// <summary>
        /// The smallest width (device-independent pixels) a media frame is laid out with; it takes
        /// the place of a zero or missing width.
        /// </summary>
        public const double MinMediaFrameWidth = 100;

        /// <summary>
        /// The smallest height (device-independent pixels) a media frame is laid out with; it takes
        /// the place of a zero or missing height.
        /// </summary>
        public const double MinMediaFrameHeight = 100;

        /// <summary>
        /// The largest width (device-independent pixels) a media frame may be scaled up to.
        /// </summary>
        public const double MaxMediaFrameWidth = 10000;

        /// <summary>
        /// The largest height (device-independent pixels) a media frame may be scaled up to.
        /// </summary>
        public const double MaxMediaFrameHeight = 10000;
    }
}
