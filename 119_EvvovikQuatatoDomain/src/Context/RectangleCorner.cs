using System;

namespace Evvovik.Quatato.Domain.Context
{
    /// <summary>
    /// Represents different corner points of a specified rectangle
    /// </summary>
    public enum RectangleCorner
    {
        /// <summary>
        /// All corners
        /// </summary>
        All = Int32.MaxValue,

        /// <summary>
        /// undefined corner
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// left upper corner
        /// </summary>
        LeftUpper = 1,

        /// <summary>
        /// left upper corner within it's outer bounds. Less distance to anchor center.
        /// </summary>
        LeftUpperCloser = 2,

        /// <summary>
        /// right upper corner
        /// </summary>
        RightUpper = 4,

        /// <summary>
        /// left lower corner
        /// </summary>
        LeftLower = 8,

        /// <summary>
        /// right lower corner
        /// </summary>
        RightLower = 16,

        /// <summary>
        /// The rotation corner.
        /// </summary>
        Rotation = 32,
    }
}
