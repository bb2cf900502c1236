using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A quality check that refers to its hardware set, acceptance check and standard by id only.
    /// </summary>
    public class QualityCheckSlimDto : ActiveDtoStandardBase
    {
        public virtual DateTime CreationDate { get; set; }

        public virtual string Description { get; set; }

        public virtual int? Interval { get; set; }

        public virtual string Comment { get; set; }

        public virtual int? HardwareSetId { get; set; }

        public virtual int? AcceptanceQualityCheckId { get; set; }

        public virtual int? StandardId { get; set; }
    }
}
