using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// The names of a media descriptor in one culture.
    /// </summary>
    public class MediaBaseDescriptorLocalizationDto : DtoBase
    {
        /// <summary>
        /// Setting this back reference does not add the localization to the descriptor's
        /// Localizations list.
        /// </summary>
        public virtual MediaBaseDescriptorDto MediaDescriptor { get; set; }

        public virtual string CultureCode { get; set; }

        public virtual string ShortName { get; set; }

        public virtual string VerboseName { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime? DeletionDate { get; set; }
    }
}
