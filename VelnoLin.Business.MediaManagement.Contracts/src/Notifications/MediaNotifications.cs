using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    /// <summary>
    /// Sent when a medium was taken over (insourced) from another site into a patient's media.
    /// </summary>
    [Serializable]
    public class MediaInsourcedNotification
    {
        public MediaInsourcedNotification(Guid mediaGuid, Guid patientGuid)
        {
            MediaGuid = mediaGuid;
            PatientGuid = patientGuid;
        }

        public Guid MediaGuid { get; }

        public Guid PatientGuid { get; }
    }

    /// <summary>
    /// Sent when media were moved from one patient to another.
    /// </summary>
    [Serializable]
    public class MediaMovedNotification
    {
        public MediaMovedNotification(Guid sourcePatientGuid, Guid targetPatientGuid, IList<Guid> mediaGuids)
        {
            SourcePatientGuid = sourcePatientGuid;
            TargetPatientGuid = targetPatientGuid;
            MediaGuids = new List<Guid>(mediaGuids ?? throw new ArgumentNullException(nameof(mediaGuids)));
        }

        public Guid SourcePatientGuid { get; }

        public Guid TargetPatientGuid { get; }

        public IList<Guid> MediaGuids { get; }
    }

    /// <summary>
    /// Sent when media were added; the patient is null when the media belong to no patient.
    /// </summary>
    [Serializable]
    public class MediaAddedNotification
    {
        public MediaAddedNotification(IList<Guid> mediaGuids, Guid? patientGuid)
        {
            MediaGuids = new List<Guid>(mediaGuids ?? throw new ArgumentNullException(nameof(mediaGuids)));
            PatientGuid = patientGuid;
        }

        public IList<Guid> MediaGuids { get; }

        public Guid? PatientGuid { get; }

        public override string ToString() => $"{MediaGuids.Count} media added for patient {PatientGuid?.ToString() ?? "none"}";
    }

    /// <summary>
    /// Sent when media of a patient were changed.
    /// </summary>
    [Serializable]
    public class MediaChangedNotification
    {
        public MediaChangedNotification(IList<Guid> mediaGuids, Guid patientGuid)
        {
            MediaGuids = new List<Guid>(mediaGuids ?? throw new ArgumentNullException(nameof(mediaGuids)));
            PatientGuid = patientGuid;
        }

        public IList<Guid> MediaGuids { get; }

        public Guid PatientGuid { get; }
    }

    /// <summary>
    /// Sent when media were hidden from or shown again in the media lists.
    /// </summary>
    [Serializable]
    public class HideMediaNotification
    {
        public HideMediaNotification(IList<Guid> mediaGuids)
        {
            MediaGuids = new List<Guid>(mediaGuids ?? throw new ArgumentNullException(nameof(mediaGuids)));
        }

        public IList<Guid> MediaGuids { get; }
    }

    /// <summary>
    /// Sent when the preview image of a medium was (re)generated.
    /// </summary>
    [Serializable]
    public class PreviewImageGeneratedNotification
    {
        public PreviewImageGeneratedNotification(Guid mediaGuid, Guid? patientGuid)
        {
            MediaGuid = mediaGuid;
            PatientGuid = patientGuid;
        }

        public Guid MediaGuid { get; }

        public Guid? PatientGuid { get; }
    }
}
