using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// A template a viewset is made from.
    /// </summary>
    public class ViewsetTemplateDto
    {
        /// <summary>
        /// This class derives from no DTO base, so it carries no Key, Guid or deletion flag.
        /// </summary>
        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual DateTime LastUsageTimeStamp { get; set; }

        public virtual string AssociatedMediaDescriptorName { get; set; }

        public virtual List<ViewBoxDto> ViewBoxes { get; set; }

        public virtual Size TotalSize { get; set; }

        public virtual bool IsSystemTemplate { get; set; }

        public virtual List<DescriptorLocalizationDto> DescriptorLocalizations { get; set; }
    }
}
