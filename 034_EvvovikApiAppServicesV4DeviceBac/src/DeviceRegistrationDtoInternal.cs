namespace Evvovik.Api.AppServices.V4.Device.Backend
{
    /// <summary>A V4 device registration as the backend keeps and stores it.</summary>
    public class DeviceRegistrationDtoInternal
    {
        /// <summary>Unique device Id.</summary>
        public string Uid { get; set; }

        /// <summary>Device image; empty means none was sent.</summary>
        public byte[] DeviceImage { get; set; }
    }
}
