/*
 * Holds a hardware set's identifier string, name and numeric type, filled through the
 * three-argument constructor or through setters.
 */
namespace VelnoLin.Api.DeviceService.V3.Types;

public class UpdateHardwareSetInfo
{
    public UpdateHardwareSetInfo() { }

    public UpdateHardwareSetInfo(string hardwareSetUId, string name, int? hardwareSetType)
    {
        HardwareSetUId = hardwareSetUId;
        Name = name;
        HardwareSetType = hardwareSetType;
    }


	public string HardwareSetUId{ get; set; }


	public string Name{ get; set; }


	/// <summary>
	/// Nullable, so the type may stay unset.
	/// </summary>
	public int? HardwareSetType{ get; set; }

}
