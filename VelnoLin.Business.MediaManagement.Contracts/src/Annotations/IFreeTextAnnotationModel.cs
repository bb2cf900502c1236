
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A free text annotation.
    /// </summary>
    public interface IFreeTextAnnotationModel : IWidgetAnnotationModel
    {
        string Text { get; set; }
    }
}
