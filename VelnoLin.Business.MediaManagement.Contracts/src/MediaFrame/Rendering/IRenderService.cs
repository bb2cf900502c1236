using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// Renders media frames off screen: gives a frame's renderer, or renders a frame into a bitmap
    /// of a given size (e.g. for the clipboard or reports).
    /// </summary>
    public interface IRenderService : IMediaFrameModelRenderService
    {
        /// <summary>
        /// Renders <paramref name="mediaFrame"/> into a bitmap of <paramref name="size"/>; null when
        /// no renderer serves the frame.
        /// </summary>
        BitmapSource Render(IMediaFrameModel mediaFrame, Size size);

        /// <summary>
        /// The renderer of type <typeparamref name="TRenderer"/> for <paramref name="renderTarget"/>
        /// (a frame or a medium); null when none serves it.
        /// </summary>
        TRenderer TryGetRenderer<TRenderer>(object renderTarget) where TRenderer : class;
    }
}
