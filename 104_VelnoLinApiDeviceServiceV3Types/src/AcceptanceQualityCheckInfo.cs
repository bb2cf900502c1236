/*
 * An acceptance quality check for one hardware set, owning constancy checks as its children; the
 * fields common to all checks go to the QualityCheckInfo base constructor.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class AcceptanceQualityCheckInfo : QualityCheckInfo
    {
        public AcceptanceQualityCheckInfo(Guid guid, DateTime creationDate, string description, bool isDeleted, HardwareSetInfo hardwareSet, IReadOnlyCollection<ConstancyQualityCheckInfo> children, IReadOnlyCollection<MediaInfo> media, int? interval, QualityCheckStandard standard, string comment)
            : base(guid, creationDate, description, isDeleted, media, interval, standard, comment)
        {
            HardwareSet = hardwareSet;
            Children = children;
        }

        public HardwareSetInfo HardwareSet { get; set; }
        /// <summary>
        /// Settable as any IEnumerable, though the constructor only accepts a read-only collection.
        /// </summary>
        public IEnumerable<ConstancyQualityCheckInfo> Children { get; set; }
    }
}
