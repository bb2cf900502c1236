using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// The names of a viewset template in one culture.
    /// </summary>
    public class DescriptorLocalizationDto
    {
        public virtual string Culture { get; set; }

        public virtual string ShortName { get; set; }

        public virtual string VerboseName { get; set; }
    }
}
