/*
 * Holds a component's name and serial number, set either through the two-argument constructor or
 * afterwards through setters.
 */
namespace VelnoLin.Api.DeviceService.V3.Types;

public class UpdateHardwareComponentInfo
{
    public UpdateHardwareComponentInfo() { }

    public UpdateHardwareComponentInfo(string name, string serialNumber)
    {
        Name = name;
        SerialNumber = serialNumber;
    }

    public string Name { get; set; }

    public string SerialNumber { get; set; }
}
