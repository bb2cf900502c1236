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
    }
}
