using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A hardware component without its sets.
    /// </summary>
    public class HardwareComponentSlimDto : ActiveDtoStandardBase
    {
        public virtual string Name { get; set; }

        public virtual string SerialNumber { get; set; }

        public virtual string ComponentType { get; set; }
    }
}
