using System;

namespace Evvovik.Api.AppServices.V4.Device.Backend
{
    /// <summary>
    /// A device registered through the V3 service, as stored in the V3 device registry (the same
    /// fields as the V3 backend's DeviceRegistrationDtoInternal), so removing one here keeps the
    /// other registrations whole.
    /// </summary>
    public class V3DeviceRegistrationDtoInternal
    {
        public string Uid { get; set; }

        public string DisplayName { get; set; }

        public Evvovik.Api.AppServices.V3.Types.Device.DeviceState CurrentDeviceState { get; set; }

        public byte[] DeviceImage { get; set; }

        public string ExclusivelyBoundMachineName { get; set; }

        public string[] AcceptedTakeTypes { get; set; }

        public string AcquisitionViewUrl { get; set; }

        public bool UseWholeSpaceForAcquisitionView { get; set; }

        public string SettingsViewUrl { get; set; }

        public string DeviceStatusUrl { get; set; }

        public DateTime LastUpdateTime { get; set; }
    }
}
