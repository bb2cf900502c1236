using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// A device reached over the network (registered through the app services). Besides what
    /// every device has, it may offer a settings page and a preview image, both as URLs.
    /// </summary>
    public class NetworkDeviceModel : IDeviceModelWithVersion
    {
        private readonly IReadOnlyList<IMediaBaseDescriptorModel> _supportedMedia;

        public NetworkDeviceModel(string uid, string name, string location, bool isXRayDevice,
            IEnumerable<IMediaBaseDescriptorModel> supportedMedia, Uri settingsViewUrl, Uri previewImage)
        {
            Uid = uid;
            Name = name;
            Location = location;
            IsXRayDevice = isXRayDevice;
            _supportedMedia = (supportedMedia ?? Enumerable.Empty<IMediaBaseDescriptorModel>()).ToList();
            SettingsViewUrl = settingsViewUrl;
            PreviewImage = previewImage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Uid { get; }

        public string Name { get; }

        public string Location { get; }

        public bool IsXRayDevice { get; }

        /// <summary>The device brings its own acquisition page, shown in the normal view area.</summary>
        public bool UseWholeSpaceForAcquisitionView => false;

        /// <summary>The device's settings page; null when it has none.</summary>
        public Uri SettingsViewUrl { get; }

        /// <summary>The image that shows the device; null when it has none.</summary>
        public Uri PreviewImage { get; }

        public DeviceVersionInfo VersionInfo => DeviceVersionInfo.Unknown;

        /// <summary>
        /// True if the device acquires the kind of media the order asks for (any order without one).
        /// </summary>
        public bool CheckAvailability(IOrderModel orderModel)
        {
            var logicalName = orderModel?.OrderMediaType?.LogicalName;
            return logicalName == null
                ? _supportedMedia.Count > 0
                : _supportedMedia.Any(descriptor => descriptor.LogicalName == logicalName);
        }

        /// <summary>Network devices run their standard program only.</summary>
        public bool SupportsScanMode(ScanMode scanMode)
        {
            return scanMode == ScanMode.Standard;
        }

        public IEnumerable<IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            return _supportedMedia;
        }

        public IMediaBaseDescriptorModel GetDefaultMedia()
        {
            return _supportedMedia.FirstOrDefault();
        }

        /// <summary>
        /// The device keeps its acquisitions itself until it sends them, so the station needs no
        /// space ahead.
        /// </summary>
        public int GetRequiredSpace(string mediaDescriptorLogicalName)
        {
            return 0;
        }

        /// <summary>
        /// The device is given no state when it is registered, so it reports none.
        /// </summary>
        public DeviceStatus CurrentState { get; } = new DeviceStatus(DeviceState.Unknown);

        /// <summary>Network devices count no items.</summary>
        public int? ItemCount => null;
    }
}
