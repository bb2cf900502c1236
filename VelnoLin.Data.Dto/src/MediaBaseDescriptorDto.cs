using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Describes a kind of media (its category, classification and display names).
    /// </summary>
    public class MediaBaseDescriptorDto : DtoBase
    {
        public virtual string LogicalName { get; set; }

        public virtual MediaCategory Category { get; set; }

        public virtual MediaClassification Classification { get; set; }

        public virtual string ClassicTakeType { get; set; }

        public virtual string DefaultAnatomicRegions { get; set; }

        public virtual string IconPath { get; set; }

        public virtual bool IsDisplayable { get; set; }

        public virtual bool IsXRay { get; set; }

        /// <summary>
        /// IsDeleted and DeletionDate are separate values, and nothing here keeps them consistent;
        /// for example, a deleted record may have a null date.
        /// </summary>
        public virtual bool IsDeleted { get; set; }

        public virtual DateTime? DeletionDate { get; set; }

        /// <summary>
        /// Null unless it is loaded or assigned.
        /// </summary>
        public virtual IList<MediaBaseDescriptorLocalizationDto> Localizations { get; set; }
    }
}
