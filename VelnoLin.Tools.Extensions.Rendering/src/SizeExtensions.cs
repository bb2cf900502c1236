using System.Windows;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// Arithmetic on layout sizes and their lengths.
    /// </summary>
    public static class SizeExtensions
    {
        /// <summary>
        /// The size with both width and height scaled by <paramref name="factor"/>.
        /// </summary>
        public static Size Multiply(this Size size, double factor)
        {
            return new Size(size.Width * factor, size.Height * factor);
        }

        /// <summary>
        /// True for NaN and for both infinities, the lengths an unconstrained layout pass hands on.
        /// </summary>
        public static bool IsNaNOrInfinity(this double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }
    }
}
