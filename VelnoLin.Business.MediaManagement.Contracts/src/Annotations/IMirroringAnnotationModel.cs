
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// The annotation showing the mirroring state of a frame.
    /// </summary>
    public interface IMirroringAnnotationModel : IAnnotationModel
    {
        bool UseHighContrastIcons { get; set; }
    }
}
