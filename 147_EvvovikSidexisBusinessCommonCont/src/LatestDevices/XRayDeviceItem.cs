/*
 * Mutable pair of a classic take type and its device model name.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.LatestDevices
{
    public class XRayDeviceItem
    {
        public string DeviceModelName { get; set; }

        public string ClassicTakeType { get; set; }
    }
}
