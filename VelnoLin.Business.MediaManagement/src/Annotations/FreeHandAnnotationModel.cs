namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// A free-hand line through anchor points (e.g. a nerve canal or a guide curve) drawn in a frame.
    /// </summary>
    public class FreeHandAnnotationModel : AnnotationModelBase
    {
    }
}
