/*
 * Acquisition info for meshes that adds a device hardware version to the base fields. Both
 * constructors are internal, and the parameterless one leaves the hardware version null.
 */
using System;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
	public class MeshAcquisitionInfo:AcquisitionInfo
	{
		private readonly string _deviceHardwareVersion;

		internal MeshAcquisitionInfo()
		{
		}
		internal MeshAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp, string deviceHardwareVersion) : base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
		{
			this._deviceHardwareVersion = deviceHardwareVersion;
		}

		public string DeviceHardwareVersion => _deviceHardwareVersion;
	}
}
