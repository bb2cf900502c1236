using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A quality check joined with the names of its device and hardware set, for lists.
    /// </summary>
    public class QualityCheckSummaryDto : DtoStandardBase
    {
        public virtual DateTime CreationDate { get; set; }

        public virtual bool IsAcceptance { get; set; }

        public virtual Guid DeviceGuid { get; set; }

        public virtual Guid HardwareSetGuid { get; set; }

        public virtual string HardwareSetName { get; set; }

        public virtual string DeviceName { get; set; }

        public virtual string DeviceLocation { get; set; }

        public virtual string Comment { get; set; }

        public virtual string Description { get; set; }

        public virtual IList<MediaBaseDto> Media { get; set; }

        public virtual int? Interval { get; set; }

        /// <summary>
        /// StandardGuid and AcceptanceTestGuid are nullable, unlike DeviceGuid and HardwareSetGuid,
        /// so a summary can have no standard and no acceptance test.
        /// </summary>
        public virtual Guid? StandardGuid { get; set; }

        public virtual string StandardName { get; set; }

        public virtual Guid? AcceptanceTestGuid { get; set; }

        /// <summary>
        /// Held as a nullable number, not an enum.
        /// </summary>
        public virtual int? HardwareSetType { get; set; }
    }
}
