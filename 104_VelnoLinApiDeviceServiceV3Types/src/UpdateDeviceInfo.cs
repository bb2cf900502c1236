/*
 * Device identity and display details: DeviceUid and DeviceType can only be set by the constructor
 * here, while Name and Location stay publicly settable.
 */
namespace VelnoLin.Api.DeviceService.V3.Types;

public sealed class UpdateDeviceInfo
{
	public UpdateDeviceInfo(string deviceUid, string deviceType, string name, string location)
	{
		DeviceUid = deviceUid;
		DeviceType = deviceType;
		Name = name;
		Location = location;
	}

	public string DeviceUid { get; private set; }

	public string DeviceType { get; private set; }

	public string Name { get; set; }

	public string Location { get; set; }
}
