using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// A device media can be acquired with (an X-ray unit, a camera, the file import...).
    /// </summary>
    public interface IDeviceModel : INotifyPropertyChanged
    {
        string Name { get; }

        /// <summary>
        /// Where the device is (its room or station), as shown to the user.
        /// </summary>
        string Location { get; }

        bool IsXRayDevice { get; }

        /// <summary>
        /// True if the acquisition view of the device takes the whole screen space.
        /// </summary>
        bool UseWholeSpaceForAcquisitionView { get; }

        /// <summary>
        /// True if the device is ready and can execute the order.
        /// </summary>
        bool CheckAvailability(IOrderModel orderModel);

        bool SupportsScanMode(ScanMode scanMode);

        /// <summary>
        /// The kinds of media the device can acquire.
        /// </summary>
        IEnumerable<IMediaBaseDescriptorModel> GetSupportedMedia();

        /// <summary>
        /// The kind of media the device acquires unless told otherwise, or null.
        /// </summary>
        IMediaBaseDescriptorModel GetDefaultMedia();

        /// <summary>
        /// The disk space (kilobytes) an acquisition of the kind of media (logical name) needs.
        /// </summary>
        int GetRequiredSpace(string mediaDescriptorLogicalName);

        /// <summary>
        /// What the device currently reports about itself.
        /// </summary>
        DeviceStatus CurrentState { get; }

        /// <summary>
        /// The number of items (e.g. sensors or plates) the device holds ready, or null if it does not count any.
        /// </summary>
        int? ItemCount { get; }
    }

    /// <summary>
    /// A device that is identified by a unique id and has a version-independent unique id.
    /// </summary>
    public interface IDeviceModelWithVersion : IDeviceModel
    {
        /// <summary>
        /// The unique id of the device.
        /// </summary>
        string Uid { get; }

        /// <summary>
        /// The version the device reports (<see cref="DeviceVersionInfo.Unknown"/> if none).
        /// </summary>
        DeviceVersionInfo VersionInfo { get; }

    }
}
