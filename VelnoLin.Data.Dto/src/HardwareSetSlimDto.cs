using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A hardware set that refers to its device by id only.
    /// </summary>
    public class HardwareSetSlimDto : ActiveDtoStandardBase
    {
        public virtual string HardwareSetUId { get; set; }

        public virtual int? HardwareSetType { get; set; }

        public virtual string Name { get; set; }

        public virtual int? DeviceId { get; set; }
    }
}
