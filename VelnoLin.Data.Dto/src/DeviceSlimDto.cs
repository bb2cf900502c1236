using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A device without its hardware sets.
    /// </summary>
    public class DeviceSlimDto : ActiveDtoStandardBase
    {
        public virtual string DeviceUid { get; set; }

        public virtual string DeviceType { get; set; }

        public virtual string Name { get; set; }

        public virtual string Location { get; set; }
    }
}
