using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// A viewset: the layout of boxes the images of a series are shown in.
    /// </summary>
    public class ViewsetDto
    {
        public virtual Size TotalSize { get; set; }

        public virtual List<ViewBoxDto> ViewBoxes { get; set; }

        public virtual string AssociatedMediaDescriptorName { get; set; }
    }
}
