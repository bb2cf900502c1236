using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Event payload: media were imported for a patient.
    /// </summary>
    public sealed class MediaImportInfo
    {
        public MediaImportInfo(bool wasBackgroundImport, bool orderWasSentFromOtherStation, IEnumerable<Guid> mediaInfos, bool notificationWasSentFromOtherStation, Guid? patientGuid)
        {
            WasBackgroundImport = wasBackgroundImport;
            OrderWasSentFromOtherStation = orderWasSentFromOtherStation;
            // The guids are copied once, so later changes to the caller's sequence do not show
            // here. A null sequence gives an empty list, duplicates are kept, and adding through
            // IList throws NotSupportedException.
            MediaInfos = (mediaInfos ?? Enumerable.Empty<Guid>()).ToList().AsReadOnly();
            NotificationWasSentFromOtherStation = notificationWasSentFromOtherStation;
            PatientGuid = patientGuid;
        }

        public bool WasBackgroundImport { get; }

        public bool OrderWasSentFromOtherStation { get; }

        /// <summary>The imported media; read-only.</summary>
        public IList<Guid> MediaInfos { get; }

        public bool NotificationWasSentFromOtherStation { get; }

        public Guid? PatientGuid { get; }
    }
}
