/*
 * Bundles a name, a serial number and a component type for a new hardware component as unchecked
 * strings. They are filled either by the three-argument constructor or by setting the properties
 * after using the parameterless one.
 */
namespace VelnoLin.Api.DeviceService.V3.Types
{
    public class NewHardwareComponentInfo
    {
        private string _name;
        private string _serialNumber;
        private string _componentType;



        /// <summary>
        /// Leaves all three properties null until they are set.
        /// </summary>
        public NewHardwareComponentInfo() { }

        public NewHardwareComponentInfo(string name, string serialNumber, string componentType)
        {
            Name = name;
            SerialNumber = serialNumber;
            ComponentType = componentType;
        }


        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
            }
        }


        public string ComponentType
        {
            get => _componentType;
            set
            {
                _componentType = value;
            }
        }
    }
}
