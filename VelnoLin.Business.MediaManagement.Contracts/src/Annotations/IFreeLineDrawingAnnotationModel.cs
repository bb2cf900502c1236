
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A free line drawing annotation.
    /// </summary>
    public interface IFreeLineDrawingAnnotationModel : IWidgetAnnotationModel
    {
    }
}
