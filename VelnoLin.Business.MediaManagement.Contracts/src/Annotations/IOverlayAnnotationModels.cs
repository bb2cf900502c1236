namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// The scale (ruler) drawn over a frame.
    /// </summary>
    public interface IScaleAnnotationModel : IAnnotationModel
    {
    }

    /// <summary>
    /// A coloured line drawn over a frame to mark a position (for example the slice lines of linked views).
    /// </summary>
    public interface IColoredLineAnnotationModel : IAnnotationModel
    {
    }

    /// <summary>
    /// The focus point marker of a frame.
    /// </summary>
    public interface IFocusPointAnnotationModel : IAnnotationModel
    {
    }

    /// <summary>
    /// The 3D orientation indicator shown in a corner of a frame.
    /// </summary>
    public interface IOrientationIndicator3DAnnotationModel : IAnnotationModel
    {
    }
}
