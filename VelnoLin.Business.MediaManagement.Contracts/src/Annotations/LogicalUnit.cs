namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// The unit a length is shown in.
    /// </summary>
    public enum LogicalUnit
    {
        Pixel = 0,
        Millimeter = 1,
    }
}
