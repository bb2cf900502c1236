using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A quality check with its hardware set, media, standard and follow-up checks.
    /// </summary>
    public class QualityCheckDto : ActiveDtoStandardBase
    {
        public virtual DateTime CreationDate { get; set; }

        public virtual string Description { get; set; }

        public virtual HardwareSetDto HardwareSet { get; set; }

        public virtual IList<MediaBaseDto> Media { get; set; }

        /// <summary>
        /// Parent and Children link checks in both directions. Nothing in this class keeps the two
        /// sides in step.
        /// </summary>
        public virtual QualityCheckDto Parent { get; set; }

        public virtual IList<QualityCheckDto> Children { get; set; }

        public virtual int? Interval { get; set; }

        public virtual QualityCheckStandardDto Standard { get; set; }

        public virtual string Comment { get; set; }
    }
}
