
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// ImageOrientation values used by the callers.
    /// </summary>
    public enum ImageOrientation
    {
        BottomLeft,
        BottomRight,
        None,
        TopLeft,
    }
}
