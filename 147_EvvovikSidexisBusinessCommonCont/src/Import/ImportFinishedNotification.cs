using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    /// <summary>
    /// Event payload to describe a completed import. It contains its
    /// client's guid, a guid of the patient (if any) and the guids of all
    /// newly imported maindata infos.
    /// </summary>
    public class ImportFinishedNotification
    {
        /// <summary>Creates a new instance of <see cref="ImportFinishedNotification"/>.</summary>
        /// <param name="mediaInfos">The guids of all imported maindata infos.</param>
        /// <param name="clientGuid">The guid of the importing client.</param>
        /// <param name="requestingStation">The originating station.</param>
        /// <param name="wasBackgroundImport">Indicates wheter this import was performed in background.</param>
        /// <param name="patientGuid">The (optional) patient guid.</param>
        public ImportFinishedNotification(IEnumerable<Guid> mediaInfos, Guid clientGuid,
            string requestingStation, bool wasBackgroundImport, Guid? patientGuid)
        {
            // Copied into a list so the notice keeps a fixed snapshot even if the caller's
            // sequence changes later; a null sequence throws here.
            MediaInfos = mediaInfos.ToList();
            ClientGuid = clientGuid;
            RequestingStation = requestingStation;
            WasBackgroundImport = wasBackgroundImport;
            PatientGuid = patientGuid;
        }

        /// <summary>
        /// Gets an enumeration of all guids identifying imported media infos.
        /// </summary>
        public IEnumerable<Guid> MediaInfos { get; }

        /// <summary>
        /// Gets the guid identifying the client that initiated this import.
        /// </summary>
        public Guid ClientGuid { get; }

        /// <summary>
        /// Gets a value describing the originating station.
        /// </summary>
        public string RequestingStation { get; }

        /// <summary>
        /// Gets a value that indicates whether the import was processed in background.
        /// </summary>
        public bool WasBackgroundImport { get; }

        /// <summary>
        /// Gets a guid identifying the patient.
        /// </summary>
        public Guid? PatientGuid { get; }
    }
}
