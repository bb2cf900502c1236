using System;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    /// <summary>
    /// Import notice for an acquisition. It also carries the subset of media infos that are billing
    /// relevant, stored as given and not copied.
    /// </summary>
    public class AcquisitionFinishedNotification : ImportFinishedNotification
    {
        /// <summary>Creates a new instance of <see cref="AcquisitionFinishedNotification" />.</summary>
        /// <param name="mediaInfos">The guids of all imported maindata infos.</param>
        /// <param name="billingRelevantMediaInfos">The guids of all acquired media infos that are billing relevant.</param>
        /// <param name="clientGuid">The guid of the importing client.</param>
        /// <param name="requestingStation">The originating station.</param>
        /// <param name="wasBackgroundImport">Indicates wheter this import was performed in background.</param>
        /// <param name="patientGuid">The (optional) patient guid.</param>
        public AcquisitionFinishedNotification(IEnumerable<Guid> mediaInfos, IEnumerable<Guid> billingRelevantMediaInfos,
            Guid clientGuid, string requestingStation,
            bool wasBackgroundImport, Guid? patientGuid)
            : base(mediaInfos, clientGuid, requestingStation, wasBackgroundImport, patientGuid)
        {
            BillingRelevantMediaInfos = billingRelevantMediaInfos;
        }

        /// <summary>
        /// Gets an enumeration of all guids identifying acquired media infos which are billing relevant.
        /// </summary>
        public IEnumerable<Guid> BillingRelevantMediaInfos { get; }
    }
}
