/*
 * Converts between a slider value and two piecewise-linear scales whose midpoint is the default
 * value: a 0–100 percentage scale and a 0–360 degree angle scale. Minimum..DefaultValue fills the
 * lower half of each scale and DefaultValue..Maximum fills the upper half, so the halves stretch
 * differently when the default is off-centre. The knob control uses the percentage pair for its
 * text and dragging, and CalculateValue for clicks on the dial.
 */
using System;

namespace Evvovik.Sidexis.UIControls.PotiButton
{
    internal static class PotiButtonCalculationHelper
    {
        /// <summary>
        /// Example with Minimum 0, DefaultValue 20, Maximum 100: Value 10 gives 25, and Value 60
        /// gives 50 + 40/80 × 50 = 75. Each half is clamped, so values below Minimum give 0 and
        /// values above Maximum give 100.
        /// </summary>
        internal static double CalculateDisplayValue(double maximumValue, double defaultValue, double minimumValue,
            double currentValue)
        {
            if (double.IsNaN(maximumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(defaultValue) || double.IsInfinity(defaultValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(minimumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(currentValue) || double.IsInfinity(currentValue))
            {
                minimumValue = 0;
            }

            // The differences are floored at 0, so a default outside Minimum..Maximum collapses
            // one half to zero width, and that half then reads 0.
            var maxDiff = Math.Max(maximumValue - defaultValue, 0);
            var minDiff = Math.Max(defaultValue - minimumValue, 0);

            if (currentValue < defaultValue)
            {
                return CalculatePercent(minDiff, currentValue - minimumValue);
            }

            return CalculatePercent(maxDiff, currentValue - defaultValue) + 50;
        }

        /// <summary>
        /// Inverse of CalculateDisplayValue: with the same range, 75 gives 20 + 0.5 × 80 = 60.
        /// Percentages beyond 0–100 are clamped to the ends of the matching half.
        /// </summary>
        internal static double CalculateFromDisplayValue(double maximumValue, double defaultValue,
            double minimumValue, double percent)
        {
            if (double.IsNaN(maximumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(defaultValue) || double.IsInfinity(defaultValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(minimumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(percent) || double.IsInfinity(percent))
            {
                minimumValue = 0;
            }

            var maxDiff = Math.Max(maximumValue - defaultValue, 0);
            var minDiff = Math.Max(defaultValue - minimumValue, 0);

            if (percent < 50)
            {
                return minimumValue + CalculateFromPercent(minDiff, percent / 50);
            }

            return defaultValue + CalculateFromPercent(maxDiff, (percent - 50) / 50);
        }


        /// <summary>
        /// Maps a value onto 0–360 degrees with DefaultValue at 180; values outside
        /// Minimum..Maximum give 0. Example: Minimum 0, DefaultValue 50, Maximum 100 and value 75
        /// give 25 × 180 / 50 + 180 = 270.
        /// </summary>
        internal static double CalculateAngele(double maximumValue, double defaultValue, double minimumValue,
            double currentValue)
        {
            if (double.IsNaN(maximumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(defaultValue) || double.IsInfinity(defaultValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(minimumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(currentValue) || double.IsInfinity(currentValue))
            {
                minimumValue = 0;
            }

            if (currentValue < minimumValue)
            {
                return 0;
            }

            if (currentValue > maximumValue)
            {
                return 0;
            }

            var maxDiff = Math.Max(maximumValue - defaultValue, 0);
            var minDiff = Math.Max(defaultValue - minimumValue, 0);

            if (currentValue < defaultValue)
            {
                return CalculateAngle(minDiff, currentValue - minimumValue);
            }

            return CalculateAngle(maxDiff, currentValue - defaultValue) + 180;
        }

        /// <summary>
        /// Inverse of the angle mapping: with Minimum 0, DefaultValue 50, Maximum 100, angle 90
        /// gives 25 and angle 270 gives 75.
        /// </summary>
        internal static double CalculateValue(double maximumValue, double defaultValue, double minimumValue, double angle)
        {
            if (double.IsNaN(maximumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(defaultValue) || double.IsInfinity(defaultValue))
            {
                minimumValue = 0;
            }
            if (double.IsNaN(minimumValue) || double.IsInfinity(minimumValue))
            {
                minimumValue = 0;
            }

            var maxDiff = Math.Max(maximumValue - defaultValue, 0);
            var minDiff = Math.Max(defaultValue - minimumValue, 0);

            if (angle < 180)
            {
                return minimumValue + (angle * minDiff) / 180;
            }

            return defaultValue + ((angle - 180) * maxDiff) / 180;
        }

        private static double CalculateAngle(double range, double value)
        {
            // A zero-width half yields 0 degrees instead of dividing by zero.
            if (range.Equals(0))
            {
                return 0;
            }

            return value * 180 / range;
        }

        /// <summary>
        /// Scales a fraction from 0 to 1 onto a half range and clamps the result into 0..range.
        /// </summary>
        private static double CalculateFromPercent(double range, double percent)
        {
            var newValue = percent * range;
            newValue = Math.Max(0, newValue);
            return Math.Min(range, newValue);
        }

        /// <summary>
        /// Gives where currentValue sits within a half of width range, on a 0–50 scale; a
        /// zero-width half gives 0.
        /// </summary>
        private static double CalculatePercent(double range, double currentValue)
        {
            range = Math.Max(range, 0);
            if (range.Equals(0))
            {
                return 0;
            }

            var newValue = currentValue / range;
            var angle = 50 * newValue;

            angle = Math.Max(angle, 0);
            return Math.Min(50, angle);
        }
    }
}
