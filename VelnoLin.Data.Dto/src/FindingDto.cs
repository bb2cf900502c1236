using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A finding recorded for a patient, optionally tied to a medium.
    /// </summary>
    public class FindingDto : DtoStandardBase
    {
        public virtual int PatientId { get; set; }

        public virtual string Title { get; set; }

        /// <summary>
        /// Null means the finding has no medium. PatientId and ResponsibleDoctorId cannot be null
        /// and default to 0.
        /// </summary>
        public virtual int? AssociatedMediaId { get; set; }

        public virtual string Description { get; set; }

        public virtual string AnatomicRegions { get; set; }

        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual int ResponsibleDoctorId { get; set; }

        public virtual string ImageFilePath { get; set; }
    }
}
