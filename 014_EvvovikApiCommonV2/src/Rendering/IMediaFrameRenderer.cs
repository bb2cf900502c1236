using System.Windows.Media.Imaging;
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Rendering
{
    /// <summary>
    /// Allows rendering of <see cref="MediaFrameSnapshot"/> instances to <see cref="BitmapSource"/>s.
    /// </summary>
    /// <remarks>The <see cref="IMediaFrameRenderer"/> is synchronous.</remarks>
    public interface IMediaFrameRenderer
    {
        /// <summary>
        /// Renders a <see cref="MediaFrameSnapshot"/>.
        /// </summary>
        /// <param name="frame">The <see cref="MediaFrameSnapshot"/> to render.</param>
        /// <returns>A <see cref="BitmapSource"/> containing the rendered image.</returns>
        BitmapSource RenderMediaFrame(MediaFrameSnapshot frame);

        /// <summary>
        /// Renders a <see cref="MediaFrameSnapshot"/> with position guide annotations and user defined annotations, if specified so.
        /// </summary>
        /// <param name="frame">The <see cref="MediaFrameSnapshot"/> to render.</param>
        /// <param name="renderPositionGuideAnnotations">Specifies if the position guide annotations should be rendered also or not.</param>
        /// <param name="renderUserDefinedAnnotations">Specifies if the user defined annotations should be rendered also or not.</param>
        /// <returns>A <see cref="BitmapSource"/> containing the rendered image.</returns>
        BitmapSource RenderMediaFrame(MediaFrameSnapshot frame, bool? renderPositionGuideAnnotations, bool? renderUserDefinedAnnotations);
    }
}
