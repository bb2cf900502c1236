namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The position guide showing the length scale of a frame.
    /// </summary>
    public class ScaleAnnotationModel : AnnotationModelBase, VelnoLin.Business.MediaManagement.Contracts.Annotations.IScaleAnnotationModel
    {
    }
}
