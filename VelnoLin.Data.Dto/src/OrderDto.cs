using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// An acquisition order for a patient.
    /// </summary>
    public class OrderDto : DtoStandardBase
    {
        public virtual string RequestingStation { get; set; }

        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual MediaBaseDescriptorDto OrderMediaType { get; set; }

        public virtual ScanMode ScanMode { get; set; }

        public virtual string AnatomicRegions { get; set; }

        public virtual string Reason { get; set; }

        public virtual UserDto IndicatingDoctor { get; set; }

        /// <summary>
        /// A long, unlike the int ids elsewhere in this class; it defaults to 0 when unset.
        /// </summary>
        public virtual long ExternalOrderId { get; set; }

        public virtual string ExternalAccessionNumber { get; set; }

        public virtual Guid? Parent { get; set; }

        public virtual OrderState State { get; set; }

        public virtual UserDto RadiologyTech { get; set; }

        public virtual int PatientId { get; set; }

        public virtual Guid PatientGuid { get; set; }

        public virtual string PatientFirstName { get; set; }

        public virtual string PatientLastName { get; set; }

        public virtual Sex PatientSex { get; set; }

        public virtual DateTime? PatientBirthDate { get; set; }

        public virtual bool IsPatientPregnant { get; set; }

        /// <summary>
        /// A plain int that defaults to 0; nothing here ties it to IsPatientPregnant.
        /// </summary>
        public virtual int WeekOfPregnancy { get; set; }

        /// <summary>
        /// Null means no execution mode was set, which is distinct from the enum's default value.
        /// </summary>
        public virtual OrderExecutionMode? ExecutionMode { get; set; }
    }
}
