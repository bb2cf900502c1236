namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The position guide outlining where another frame's slice plane cuts this frame.
    /// </summary>
    public class RectangleAnnotationModel : AnnotationModelBase
    {
    }
}
