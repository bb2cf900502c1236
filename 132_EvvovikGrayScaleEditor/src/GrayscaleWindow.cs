using System;

namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// The rule between the adjuster's two thresholds (relative positions 0..1 on the gray value
    /// axis) and the gray value window (relative center and width): gray values below the left
    /// threshold show black, above the right one white, and linearly in between.
    /// </summary>
    internal static class GrayscaleWindow
    {
        /// <summary>
        /// The narrowest window, so the gray ramp never collapses to a step.
        /// </summary>
        public const double MinimumWidth = 0.001;

        /// <summary>
        /// Clamps both thresholds into 0..1 and orders them left to right.
        /// </summary>
        public static (double Left, double Right) NormalizeThresholds(double left, double right)
        {
            left = Clamp(left);
            right = Clamp(right);
            return left <= right ? (left, right) : (right, left);
        }

        public static (double Center, double Width) FromThresholds(double left, double right)
        {
            (left, right) = NormalizeThresholds(left, right);
            return ((left + right) / 2d, Math.Max(MinimumWidth, right - left));
        }

        public static (double Left, double Right) ToThresholds(double center, double width)
        {
            return NormalizeThresholds(center - width / 2d, center + width / 2d);
        }

        private static double Clamp(double value) => value < 0d ? 0d : value > 1d ? 1d : value;
    }
}
