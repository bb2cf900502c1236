using System;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// A quality check of a device.
    /// </summary>
    public class QualityCheckInfo
    {
        public Guid Guid { get; set; }
    }
}
