using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Media selected together with the frame showing it.
    /// </summary>
    public sealed class SelectedMediaModelWithFrame : ISelectedMediaModel
    {
        /// <summary>
        /// Neither argument is checked, so MediaFrame and MediaSummary may be null, unlike in
        /// SelectedMediaModel.
        /// </summary>
        public SelectedMediaModelWithFrame(IMediaFrameModel mediaFrame, IMediaSummaryContainer mediaSummary)
        {
            MediaFrame = mediaFrame;
            MediaSummary = mediaSummary;
        }

        public IMediaFrameModel MediaFrame { get; }

        public IMediaSummaryContainer MediaSummary { get; }
    }
}
