
namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Renders a context (e.g. a viewset scan) into an image.
    /// </summary>
    public interface IRenderer
    {
    }
}
