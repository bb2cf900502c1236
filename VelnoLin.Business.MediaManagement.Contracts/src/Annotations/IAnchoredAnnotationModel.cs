
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An annotation anchored to points of the media.
    /// </summary>
    public interface IAnchoredAnnotationModel : IAnnotationModel
    {
    }
}
