
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An annotation shown and selected through a widget.
    /// </summary>
    public interface IWidgetAnnotationModel : IAnnotationModel
    {
        bool IsSelected { get; set; }

        bool IsFocused { get; set; }
    }
}
