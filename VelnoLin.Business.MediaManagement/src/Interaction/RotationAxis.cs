namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Axis of a slice about which a rotation is requested: the slice's horizontal or vertical
    /// in-plane axis, or its normal.
    /// </summary>
    public enum RotationAxis
    {
        Horizontal,
        Vertical,
        Normal,

        /// <summary>The slice's horizontal in-plane axis (its U axis).</summary>
        XAxis = Horizontal,

        /// <summary>The slice's vertical in-plane axis (its V axis).</summary>
        YAxis = Vertical
    }
}
