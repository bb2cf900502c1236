/*
 * Versionable configuration holding the device item list. The list has no initializer, so it is
 * null until assigned.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.LatestDevices
{
    using System.Collections.Generic;
    using VelnoLin.Business.Model.Contracts.Configuration;

    public class XRayDeviceConfiguration : IVersionableConfiguration
    {
        public List<XRayDeviceItem> XRayDeviceItemList { get; set; }

        public string TypeIdentifier => "XRayDeviceConfiguration";
    }
}
