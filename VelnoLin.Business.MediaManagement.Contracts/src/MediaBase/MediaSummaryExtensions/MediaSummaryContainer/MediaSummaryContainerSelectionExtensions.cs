using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// Whether a media summary container may be offered to the user for selection.
    /// </summary>
    public static class MediaSummaryContainerSelectionExtensions
    {
        /// <summary>
        /// A container is selectable when it has a summary of its own and that medium is not hidden.
        /// </summary>
        public static bool IsSelectableByUser(this IMediaSummaryContainer mediaSummaryContainer)
        {
            if (mediaSummaryContainer == null) throw new ArgumentNullException(nameof(mediaSummaryContainer));
            return mediaSummaryContainer.Info != null && !mediaSummaryContainer.Info.IsHidden;
        }
    }
}
