using System;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// A registered device.
    /// </summary>
    public class DeviceInfo
    {
        public Guid Guid { get; set; }
    }
}
