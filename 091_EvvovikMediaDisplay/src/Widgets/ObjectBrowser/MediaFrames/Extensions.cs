/*
 * Gives a media frame a display title, using its creation time when the frame has no title.
 */
namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    using System.Globalization;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

    internal static class Extensions
    {
        public static string GetTitle(this IMediaFrameModel mediaFrameModel)
        {
            // An empty or whitespace-only title falls back to the media root's creation time in
            // the current UI culture; a null MediaRoot yields null.
            if (string.IsNullOrWhiteSpace(mediaFrameModel.Title))
                return mediaFrameModel.MediaRoot?.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
            return mediaFrameModel.Title;
        }
    }
}
