namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The indicator showing the patient orientation of a 3D view.
    /// </summary>
    public class OrientationIndicator3DAnnotationModel : AnnotationModelBase, VelnoLin.Business.MediaManagement.Contracts.Annotations.IOrientationIndicator3DAnnotationModel
    {
    }
}
