using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A device with its hardware sets.
    /// </summary>
    public class DeviceDto : ActiveDtoStandardBase
    {
        public virtual string DeviceUid { get; set; }

        public virtual string DeviceType { get; set; }

        public virtual string Name { get; set; }

        public virtual string Location { get; set; }

        /// <summary>
        /// Null unless it is loaded or assigned; nothing here creates the list.
        /// </summary>
        public virtual IList<HardwareSetDto> HardwareSets { get; set; }
    }
}
