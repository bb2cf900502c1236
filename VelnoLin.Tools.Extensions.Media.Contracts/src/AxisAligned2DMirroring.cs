using System;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// How a 2D image is mirrored: about its vertical axis (Horizontal), its horizontal axis
    /// (Vertical), or both (All).
    /// </summary>
    [Flags]
    public enum AxisAligned2DMirroring
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        All = Horizontal | Vertical,
    }
}
