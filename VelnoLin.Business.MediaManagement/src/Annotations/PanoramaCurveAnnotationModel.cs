namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The position guide showing a volume's panorama curve in a frame.
    /// </summary>
    public class PanoramaCurveAnnotationModel : AnnotationModelBase
    {
    }
}
