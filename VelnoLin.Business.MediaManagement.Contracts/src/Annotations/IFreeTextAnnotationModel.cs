
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A free text annotation.
    /// </summary>
    public interface IFreeTextAnnotationModel : IAnnotationModel
    {
        string Text { get; set; }
    }
}
