
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An annotation outlining where another frame's slice plane cuts the frame it is shown in.
    /// </summary>
    public interface IRectangleAnnotationModel : IAnnotationModel
    {
    }
}
