using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// Helpers for media summary containers.
    /// </summary>
    public static class MediaSummaryContainerExtensions
    {
        /// <summary>
        /// A container of deleted media is visible only while deleted data is shown; others are always visible.
        /// </summary>
        public static bool IsVisibleByDeletionState(this IMediaSummaryContainer mediaSummaryContainer, bool showDeletedData)
        {
            if (mediaSummaryContainer == null) throw new ArgumentNullException(nameof(mediaSummaryContainer));
            return showDeletedData || mediaSummaryContainer.Info == null || !mediaSummaryContainer.Info.IsDeleted;
        }
    }
}
