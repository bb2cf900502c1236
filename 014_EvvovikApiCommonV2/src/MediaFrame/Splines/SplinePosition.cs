namespace Evvovik.Api.Common.V2.MediaFrame.Splines
{
    /// <summary>
    /// Represents a position object which matches the position of the cut surface in the volume.
    /// </summary>
    public class SplinePosition
    {
        /// <summary>
        /// Initializes a SplinePosition object.
        /// </summary>
        /// <param name="xOffset">The offset in x.</param>
        /// <param name="yOffset">The offset in y.</param>
        /// <param name="zOffset">The offset in z.</param>
        public SplinePosition(double xOffset, double yOffset, double zOffset)
        {
            // These offsets have public setters, unlike the read-only values on Spline, so a
            // caller can change a returned position in place.
            XOffset = xOffset;
            YOffset = yOffset;
            ZOffset = zOffset;
        }

        /// <summary>
        /// The offset in x.
        /// </summary>
        public double XOffset { get; set; }

        /// <summary>
        /// The offset in y.
        /// </summary>
        public double YOffset { get; set; }

        /// <summary>
        /// The offset in z.
        /// </summary>
        public double ZOffset { get; set; }
    }
}
