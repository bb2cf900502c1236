/*
 * Describes a new hardware set: an identifier string, a name, the Guid of the device it belongs
 * to, and an optional numeric type. All values are stored without validation.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public class NewHardwareSetInfo
    {
        private string _hardwareSetUId;
        private string _name;
        private Guid _device;
        private int? _hardwareSetType;



        /// <summary>
        /// With this constructor, Device stays Guid.Empty and HardwareSetType stays null until they
        /// are set.
        /// </summary>
        public NewHardwareSetInfo() { }

        public NewHardwareSetInfo(string hardwareSetUId, string name, Guid device, int? hardwareSetType)
        {
            HardwareSetUId = hardwareSetUId;
            Name = name;
            Device = device;
            HardwareSetType = hardwareSetType;
        }

        public string HardwareSetUId
        {
            get => _hardwareSetUId;
            set
            {
                _hardwareSetUId = value;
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

        public Guid Device
        {
            get => _device;
            set
            {
                _device = value;
            }
        }

        /// <summary>
        /// Null stands for a type that was not supplied. Non-null values are stored without any
        /// range check.
        /// </summary>
        public int? HardwareSetType
        {
            get => _hardwareSetType;
            set
            {
                _hardwareSetType = value;
            }
        }

    }
}
