using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.DeviceRegistration
{
    /// <summary>
    /// A key and value a device registers for its own use.
    /// </summary>
    public class UserDefinedInformation
    {
        public virtual string Key { get; set; }

        public virtual string Value { get; set; }
    }
}
