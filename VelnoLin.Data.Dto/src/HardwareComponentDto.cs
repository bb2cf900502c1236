using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A hardware component with the sets it belongs to.
    /// </summary>
    public class HardwareComponentDto : ActiveDtoStandardBase
    {
        public virtual string Name { get; set; }

        public virtual string SerialNumber { get; set; }

        public virtual string ComponentType { get; set; }

        public virtual IList<HardwareSetDto> HardwareSets { get; set; }
    }
}
