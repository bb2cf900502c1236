using System;
using System.Collections.Generic;
using VelnoLin.Tools;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// The viewset templates and the exposure settings that go with them.
    /// </summary>
    public class ViewsetTemplateConfiguration
    {
        public virtual List<ViewsetTemplateDto> Templates { get; set; }

        public virtual int ExposureCountdownInSeconds { get; set; }

        public virtual bool ShowGuidanceImage { get; set; }

        public virtual SensorHolderSystem SensorHolderSystem { get; set; }
    }
}
