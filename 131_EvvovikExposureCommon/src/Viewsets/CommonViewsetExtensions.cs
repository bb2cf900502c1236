/*
 * Converts viewset values between the DTO types and the WPF and contract types: sensor orientation
 * as nullable degrees versus an enum, and rectangles and sizes between the DTO Rect and Size and
 * System.Windows.Rect and Size. Each Transform method has a matching Back method. The Back methods
 * replace the infinities that WPF uses for empty values with finite numbers.
 */
using System;
using System.Windows;
using VelnoLin.Data.Dto.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets
{
    public static class CommonViewsetExtensions
    {
        /// <summary>
        /// Only the four right angles are accepted. Null gives None, and any other value, such as
        /// 45, -90 or 360, throws ArgumentOutOfRangeException.
        /// </summary>
        public static SensorOrientation TransformSensorOrientation(this int? sensorOrientation)
        {
            switch (sensorOrientation)
            {
                case null:
                    return SensorOrientation.None;
                case 0:
                    return SensorOrientation.Orientation0Degree;
                case 90:
                    return SensorOrientation.Orientation90Degree;
                case 180:
                    return SensorOrientation.Orientation180Degree;
                case 270:
                    return SensorOrientation.Orientation270Degree;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// This is the inverse of TransformSensorOrientation, so a value such as 270 comes back
        /// unchanged after passing through both methods. An enum value outside the five cases
        /// throws.
        /// </summary>
        public static int? TransformSensorOrientationBack(this SensorOrientation sensorOrientation)
        {
            switch (sensorOrientation)
            {
                case SensorOrientation.None:
                    return null;
                case SensorOrientation.Orientation0Degree:
                    return 0;
                case SensorOrientation.Orientation90Degree:
                    return 90;
                case SensorOrientation.Orientation180Degree:
                    return 180;
                case SensorOrientation.Orientation270Degree:
                    return 270;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// The WPF Rect constructor rejects a negative width or height, so the DTO must hold
        /// non-negative sizes.
        /// </summary>
        public static System.Windows.Rect TransformRectangle(this VelnoLin.Data.Dto.Viewsets.Rect rectangle)
        {
            return new System.Windows.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// Rect.Empty has X and Y at positive infinity and Width and Height at negative infinity.
        /// It is stored as X = Y = double.MaxValue with zero size, and converting that back gives a
        /// zero-size rectangle at MaxValue rather than Rect.Empty.
        /// </summary>
        public static VelnoLin.Data.Dto.Viewsets.Rect TransformRectangleBack(this System.Windows.Rect rectangle)
        {
            return new VelnoLin.Data.Dto.Viewsets.Rect
            {
                X = double.IsPositiveInfinity(rectangle.X) ? double.MaxValue : rectangle.X,
                Y = double.IsPositiveInfinity(rectangle.Y) ? double.MaxValue : rectangle.Y,
                Width = double.IsNegativeInfinity(rectangle.Width) ? 0 : rectangle.Width,
                Height = double.IsNegativeInfinity(rectangle.Height) ? 0 : rectangle.Height,
            };
        }

        public static System.Windows.Size TransformSize(this VelnoLin.Data.Dto.Viewsets.Size size)
        {
            return new System.Windows.Size(size.Width, size.Height);
        }

        /// <summary>
        /// Size.Empty has both dimensions at negative infinity and becomes 0 by 0 here.
        /// </summary>
        public static VelnoLin.Data.Dto.Viewsets.Size TransformSizeBack(this System.Windows.Size size)
        {
            return new VelnoLin.Data.Dto.Viewsets.Size
            {
                Width = double.IsNegativeInfinity(size.Width) ? 0 : size.Width,
                Height = double.IsNegativeInfinity(size.Height) ? 0 : size.Height
            };
        }
    }
}
