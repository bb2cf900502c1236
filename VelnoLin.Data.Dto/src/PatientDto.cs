using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A stored patient.
    /// </summary>
    public class PatientDto : DtoStandardBase
    {
        public virtual string FirstName { get; set; }

        public virtual string LastName { get; set; }

        public virtual DateTime? BirthDate { get; set; }

        public virtual string Birthplace { get; set; }

        /// <summary>
        /// ToCompactDto hands this over as PatientCompactDto.Gender.
        /// </summary>
        public virtual Sex Sex { get; set; }

        public virtual string CardId { get; set; }

        public virtual bool IsCardIdExternal { get; set; }

        public virtual string InsuranceNumber { get; set; }

        public virtual DateTime EntryDate { get; set; }

        public virtual DateTime? LatestMediaDate { get; set; }

        public virtual int? AttendingDoctorId { get; set; }

        /// <summary>
        /// Only the full record has this. Clone copies it and ToCompactDto leaves it out.
        /// </summary>
        public virtual string PicturePath { get; set; }

        public virtual DateTime? EntityModified { get; set; }

        public virtual DateTime? PatientModified { get; set; }
    }
}
