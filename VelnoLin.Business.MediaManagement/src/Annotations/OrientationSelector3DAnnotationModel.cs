using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The selector through which the user turns a 3D view to a standard patient orientation.
    /// </summary>
    public class OrientationSelector3DAnnotationModel : AnnotationModelBase, IOrientationSelector3DAnnotationModel
    {
    }
}
