/*
 * A constancy quality check linking back to its acceptance check, the reverse of that check's
 * Children; the shared fields go to the QualityCheckInfo base constructor.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class ConstancyQualityCheckInfo : QualityCheckInfo
    {
        public ConstancyQualityCheckInfo(Guid guid, DateTime creationDate, string description, bool isDeleted, AcceptanceQualityCheckInfo parent, IReadOnlyCollection<MediaInfo> media, int? interval, QualityCheckStandard standard, string comment)
            : base(guid, creationDate, description, isDeleted, media, interval, standard, comment)
        {
            Parent = parent;
        }

        /// <summary>
        /// The public setter lets the parent be attached after construction.
        /// </summary>
        public AcceptanceQualityCheckInfo Parent { get; set; }
    }
}
