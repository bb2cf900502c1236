/*
 * Converts between a control value and two normalized forms: a display percent from 0 to 100 and
 * an angle from 0 to 360. In both forms a value equal to the default maps to the midpoint, 50 or
 * 180. Each conversion is piecewise linear. Values below the default are scaled across the lower
 * half using the span from minimum to default. Values at or above it are scaled across the upper
 * half using the span from default to maximum. The four internal methods form inverse pairs
 * (display/from-display and angle/value), share the private scaling helpers, and keep no state.
 */
using System;

namespace VelnoLin.Fundamentals.UI.Controls.PotiButton
{
    /// <summary>
    /// Declared abstract with only static members, so it cannot be instantiated and just groups the
    /// conversions.
    /// </summary>
    internal abstract class PotiButtonCalculationHelper
    {
        /// <summary>
        /// Example: minimum 0, default 10, maximum 30 and current 20 give an upper span of 20. The
        /// offset of 10 becomes 25 in CalculatePercent, plus 50, so the result is 75.
        /// </summary>
        internal static double CalculateDisplayValue(double maximumValue, double defaultValue, double minimumValue, double currentValue)
        {
            double upperRange;
            double lowerRange;
            if (double.IsNaN(maximumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(defaultValue))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(defaultValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(currentValue))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(currentValue))
            {
                minimumValue = 0.0;
            }
            // Both spans are clamped at zero, so a default outside the minimum–maximum interval
            // leaves one half with a zero span. CalculatePercent returns 0 for that half, so a
            // default above the maximum makes every value at or above the default display as 50.
            upperRange = Math.Max(maximumValue - defaultValue, 0.0);
            lowerRange = Math.Max(defaultValue - minimumValue, 0.0);
            // A value equal to the default takes the upper branch and yields exactly 50.
            if (currentValue < defaultValue)
            {
                return CalculatePercent(lowerRange, currentValue - minimumValue);
            }
            return CalculatePercent(upperRange, currentValue - defaultValue) + 50.0;
        }

        /// <summary>
        /// Inverse of CalculateDisplayValue: with minimum 0, default 10 and maximum 30, percent 75
        /// gives 10 + CalculateFromPercent(20, 0.5) = 20.
        /// </summary>
        internal static double CalculateFromDisplayValue(double maximumValue, double defaultValue, double minimumValue, double percent)
        {
            double upperRange;
            double lowerRange;
            if (double.IsNaN(maximumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(defaultValue))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(defaultValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(percent))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(percent))
            {
                minimumValue = 0.0;
            }
            upperRange = Math.Max(maximumValue - defaultValue, 0.0);
            lowerRange = Math.Max(defaultValue - minimumValue, 0.0);
            // A percent below 50 is rescaled to a 0–1 fraction of the lower span. For example, 25
            // gives 0.5, so with minimum 0 and default 10 the result is 5.
            if (percent < 50.0)
            {
                return minimumValue + CalculateFromPercent(lowerRange, percent / 50.0);
            }
            return defaultValue + CalculateFromPercent(upperRange, (percent - 50.0) / 50.0);
        }

        /// <summary>
        /// Example: minimum 0, default 10 and maximum 30. Current 5 gives CalculateAngle(10, 5) =
        /// 90. Current 20 gives CalculateAngle(20, 10) + 180 = 270.
        /// </summary>
        internal static double CalculateAngele(double maximumValue, double defaultValue, double minimumValue, double currentValue)
        {
            double upperRange;
            double lowerRange;
            if (double.IsNaN(maximumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(defaultValue))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(defaultValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(currentValue))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(currentValue))
            {
                minimumValue = 0.0;
            }
            // Values outside the minimum–maximum interval return 0 rather than an angle, so they
            // produce the same angle as the minimum.
            if (currentValue < minimumValue)
            {
                return 0.0;
            }
            if (currentValue > maximumValue)
            {
                return 0.0;
            }
            upperRange = Math.Max(maximumValue - defaultValue, 0.0);
            lowerRange = Math.Max(defaultValue - minimumValue, 0.0);
            if (currentValue < defaultValue)
            {
                return CalculateAngle(lowerRange, currentValue - minimumValue);
            }
            return CalculateAngle(upperRange, currentValue - defaultValue) + 180.0;
        }

        /// <summary>
        /// Unlike CalculateFromDisplayValue, the angle is not clamped. With minimum 0, default 10
        /// and maximum 30, angle 270 gives 10 + 90 * 20 / 180 = 20, while 400 gives about 34.4,
        /// past the maximum.
        /// </summary>
        internal static double CalculateValue(double maximumValue, double defaultValue, double minimumValue, double angle)
        {
            double upperRange;
            double lowerRange;
            if (double.IsNaN(maximumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(defaultValue))
            {
                minimumValue = 0.0;
            }
            else if (double.IsInfinity(defaultValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsNaN(minimumValue))
            {
                minimumValue = 0.0;
            }
            if (double.IsInfinity(minimumValue))
            {
                minimumValue = 0.0;
            }
            upperRange = Math.Max(maximumValue - defaultValue, 0.0);
            lowerRange = Math.Max(defaultValue - minimumValue, 0.0);
            if (angle < 180.0)
            {
                return minimumValue + angle * lowerRange / 180.0;
            }
            return defaultValue + (angle - 180.0) * upperRange / 180.0;
        }

        /// <summary>
        /// Maps an offset within a span onto 0–180 degrees without clamping. A zero span returns 0
        /// instead of dividing by zero.
        /// </summary>
        private static double CalculateAngle(double range, double value)
        {
            if (range.Equals(0.0))
            {
                return 0.0;
            }
            return value * 180.0 / range;
        }

        /// <summary>
        /// Turns a 0–1 fraction into an offset within the span and clamps it to the range 0 to
        /// range. Percents outside 0–100 therefore stop at the ends of that half.
        /// </summary>
        private static double CalculateFromPercent(double range, double percent)
        {
            double value;
            value = percent * range;
            value = Math.Max(0.0, value);
            return Math.Min(range, value);
        }

        /// <summary>
        /// Returns an offset's share of a span, scaled to 0–50 and clamped. For example, offset 10
        /// in span 20 gives 25; offsets outside the span stop at 0 or 50.
        /// </summary>
        private static double CalculatePercent(double range, double currentValue)
        {
            double percent;
            range = Math.Max(range, 0.0);
            if (range.Equals(0.0))
            {
                return 0.0;
            }
            percent = currentValue / range;
            percent = 50.0 * percent;
            percent = Math.Max(percent, 0.0);
            return Math.Min(50.0, percent);
        }
    }
}
