namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>The selector through which the user turns a 3D view to a standard patient orientation.</summary>
    public interface IOrientationSelector3DAnnotationModel : IAnnotationModel
    {
    }
}
