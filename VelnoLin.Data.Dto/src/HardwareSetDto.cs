using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A hardware set with its device, components and quality checks.
    /// </summary>
    public class HardwareSetDto : ActiveDtoStandardBase
    {
        public virtual string HardwareSetUId { get; set; }

        public virtual int? HardwareSetType { get; set; }

        public virtual string Name { get; set; }

        public virtual DeviceDto Device { get; set; }

        public virtual IList<HardwareComponentDto> Components { get; set; }

        public virtual IList<QualityCheckDto> QualityChecks { get; set; }
    }
}
