using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A stored medium (image, volume, document) of a patient.
    /// </summary>
    public class MediaBaseDto : DtoStandardBase
    {
        public virtual string AnatomicRegions { get; set; }

        public virtual bool IsChoosable { get; set; }

        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual DateTime InsertionTimeStamp { get; set; }

        public virtual string FilePath { get; set; }

        public virtual string FileType { get; set; }

        public virtual string ImportHash { get; set; }

        public virtual string CompositeRoot { get; set; }

        public virtual int LastMacroId { get; set; }

        public virtual DateTime? LatestUseDateTime { get; set; }

        public virtual string Name { get; set; }

        public virtual MediaBaseDescriptorDto Descriptor { get; set; }

        public virtual string PreviewFilePath { get; set; }

        /// <summary>
        /// PatientKey is nullable, unlike the int patient ids of FindingDto and OrderDto.
        /// </summary>
        public virtual int? PatientKey { get; set; }

        public virtual Guid RootNode { get; set; }

        /// <summary>
        /// RootNode always holds a value, while Parent may be null.
        /// </summary>
        public virtual Guid? Parent { get; set; }

        public virtual int? OrderId { get; set; }

        public virtual bool IsInitial { get; set; }

        /// <summary>
        /// The outsourced and insourced dates are independent nullables; nothing here keeps them in
        /// order or pairs them.
        /// </summary>
        public virtual DateTime? OutsourcedDate { get; set; }

        public virtual DateTime? InsourcedDate { get; set; }

        public virtual string OutsourcingType { get; set; }

        public virtual string OutsourcingVolume { get; set; }

        public virtual string OutsourcedFile { get; set; }

        public virtual string OutsourcedLocation { get; set; }

        public virtual string Vendor { get; set; }

        public virtual bool IsHidden { get; set; }

        /// <summary>
        /// A nullable bool, so null is distinct from false. The same applies to IsReimport.
        /// </summary>
        public virtual bool? WasCreatedOnSite { get; set; }

        public virtual DateTime? MediaModified { get; set; }

        public virtual MediaState State { get; set; }

        public virtual bool? IsReimport { get; set; }
    }
}
