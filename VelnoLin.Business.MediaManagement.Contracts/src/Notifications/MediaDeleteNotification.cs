using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    /// <summary>
    /// What happened to the media a <see cref="MediaDeleteNotification"/> lists.
    /// </summary>
    public enum MediaDeleteAction
    {
        /// <summary>The media were marked deleted and can be restored.</summary>
        Delete,

        /// <summary>Deleted media were restored.</summary>
        Restore,

        /// <summary>All media of a patient (or of all patients) were erased for good.</summary>
        DeleteAll,
    }

    /// <summary>
    /// Sent to all clients when media were deleted, restored or erased, so views showing the
    /// affected patient's media refresh.
    /// </summary>
    [Serializable]
    public class MediaDeleteNotification
    {
        /// <param name="mediaGuids">The media concerned; the list is copied.</param>
        /// <param name="affectedPatientGuid">The patient the media belong to; <see cref="Guid.Empty"/> when they span patients.</param>
        /// <param name="action">What happened to the media.</param>
        public MediaDeleteNotification(IList<Guid> mediaGuids, Guid affectedPatientGuid, MediaDeleteAction action)
        {
            MediaGuids = new List<Guid>(mediaGuids ?? throw new ArgumentNullException(nameof(mediaGuids)));
            AffectedPatientGuid = affectedPatientGuid;
            Action = action;
        }

        public IList<Guid> MediaGuids { get; }

        public Guid AffectedPatientGuid { get; }

        public MediaDeleteAction Action { get; }

        public override string ToString() => $"{Action} of {MediaGuids.Count} media of patient {AffectedPatientGuid}";
    }
}
