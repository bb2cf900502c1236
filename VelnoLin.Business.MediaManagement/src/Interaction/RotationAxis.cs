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
        Normal
    }
}
