namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    /// <summary>
    /// Turns a sensor orientation by quarter turns (0, 90, 180, 270 degrees); an undefined orientation stays
    /// undefined.
    /// </summary>
    public static class SensorOrientationExtensions
    {
        /// <summary>The orientation a quarter turn clockwise (270 degrees becomes 0).</summary>
        public static SensorOrientation RotateClockwise(this SensorOrientation orientation)
        {
            // Each case moves one step along 0, 90, 180, 270 and back to 0, so four calls return
            // the start value.
            switch (orientation)
            {
                case SensorOrientation.Orientation0Degree:
                    return SensorOrientation.Orientation90Degree;
                case SensorOrientation.Orientation90Degree:
                    return SensorOrientation.Orientation180Degree;
                case SensorOrientation.Orientation180Degree:
                    return SensorOrientation.Orientation270Degree;
                case SensorOrientation.Orientation270Degree:
                    return SensorOrientation.Orientation0Degree;
                // Any other value is returned as given, so rotating never turns an undefined
                // orientation into a defined one.
                default:
                    return orientation;
            }
        }

        /// <summary>The orientation a quarter turn counterclockwise (0 degrees becomes 270).</summary>
        public static SensorOrientation RotateCounterClockwise(this SensorOrientation orientation)
        {
            // The inverse of RotateClockwise: for the four defined values, one call of each, in
            // either order, returns the input.
            switch (orientation)
            {
                case SensorOrientation.Orientation0Degree:
                    return SensorOrientation.Orientation270Degree;
                case SensorOrientation.Orientation90Degree:
                    return SensorOrientation.Orientation0Degree;
                case SensorOrientation.Orientation180Degree:
                    return SensorOrientation.Orientation90Degree;
                case SensorOrientation.Orientation270Degree:
                    return SensorOrientation.Orientation180Degree;
                default:
                    return orientation;
            }
        }
    }
}
