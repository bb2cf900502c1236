namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The position guide showing a frame's focus point (the cross of the other views' planes).
    /// </summary>
    public class FocusPointAnnotationModel : AnnotationModelBase
    {
    }
}
