namespace Evvovik.Api.Common.V2.MediaFrame.Splines
{
    /// <summary>
    /// Represents a spline object.
    /// </summary>
    public class Spline
    {
        /// <summary>
        /// Initializes a Spline object.
        /// </summary>
        /// <param name="thickness">The thickness.</param>
        /// <param name="height">The height.</param>
        /// <param name="length">The length.</param>
        public Spline(double thickness, double height, double length)
        {
            // All three values are read-only once set, and none of them is checked, so zero or
            // negative sizes are kept as they are.
            Thickness = thickness;
            Height = height;
            Length = length;
        }

        /// <summary>
        /// The thickness.
        /// </summary>
        public double Thickness { get; }

        /// <summary>
        /// The height.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// The length.
        /// </summary>
        public double Length { get; }
    }
}
