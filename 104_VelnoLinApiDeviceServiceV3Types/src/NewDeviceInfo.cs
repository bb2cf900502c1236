/*
 * Holds the four strings supplied when registering a new device. The class is sealed, so no
 * subclass can extend it, and every setter stores its value as given.
 */
namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class NewDeviceInfo
    {
        private string _deviceUid;
        private string _deviceType;
        private string _name;
        private string _location;



        public NewDeviceInfo() { }

        /// <summary>
        /// Passes the arguments through the property setters in declaration order. Null or empty
        /// strings are accepted, because no setter checks its input.
        /// </summary>
        public NewDeviceInfo(string deviceUid, string deviceType, string name, string location)
        {
            DeviceUid = deviceUid;
            DeviceType = deviceType;
            Name = name;
            Location = location;
        }

        public string DeviceUid
        {
            get => _deviceUid;
            set
            {
                _deviceUid = value;
            }
        }

        public string DeviceType
        {
            get => _deviceType;
            set
            {
                _deviceType = value;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        public string Location
        {
            get => _location;
            set
            {
                _location = value;
            }
        }

    }
}
