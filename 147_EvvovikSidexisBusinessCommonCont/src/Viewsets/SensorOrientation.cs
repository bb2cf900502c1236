#nullable enable

namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public enum SensorOrientation
    {
        /// <summary>
        /// Undefined is 0, so a default or unset value reads as Undefined.
        /// </summary>
        Undefined,

        VerticalBottom,

        HorizontalLeft,

        VerticalTop,

        HorizontalRight,

        /// <summary>
        /// Names of the members by the sensor's rotation used by the viewset code: no orientation,
        /// then 0, 90, 180 and 270 degrees (the members above in their order).
        /// </summary>
        None = Undefined,

        Orientation0Degree = VerticalBottom,

        Orientation90Degree = HorizontalLeft,

        Orientation180Degree = VerticalTop,

        Orientation270Degree = HorizontalRight,

        /// <summary>
        /// Names of the members by the sensor's position used by the template editor: upright, rotated by
        /// 90, 180 and 270 degrees, and the two landscape positions (90 and 270 degrees).
        /// </summary>
        Vertical = VerticalBottom,

        Rotated90 = HorizontalLeft,

        Rotated180 = VerticalTop,

        Rotated270 = HorizontalRight,

        Landscape = HorizontalLeft,

        Landscape180 = HorizontalRight,
    }
}
