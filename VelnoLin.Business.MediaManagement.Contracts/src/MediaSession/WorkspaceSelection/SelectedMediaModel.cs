using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// A medium chosen in the media selection.
    /// </summary>
    public sealed class SelectedMediaModel : ISelectedMediaModel
    {
        public SelectedMediaModel(IMediaSummaryContainer mediaSummary)
        {
            // Rejects null at once, unlike SelectedMediaModelWithFrame, which stores both of its
            // arguments unchecked.
            MediaSummary = mediaSummary ?? throw new ArgumentNullException(nameof(mediaSummary));
        }

        public IMediaSummaryContainer MediaSummary { get; }
    }
}
