using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// A renderer that draws its target (e.g. a media frame with its overlays) the way its view
    /// element shows it, into a bitmap. Handed out by the render service for the targets a
    /// registered renderer factory handles.
    /// </summary>
    public interface IFrameworkElementRenderer : IRenderer
    {
        /// <summary>
        /// Renders into a bitmap of <paramref name="size"/> pixels; with
        /// <paramref name="minimizeMemory"/> the renderer keeps no buffers of its own afterwards.
        /// </summary>
        BitmapSource Render(Size size, bool minimizeMemory);
    }
}
