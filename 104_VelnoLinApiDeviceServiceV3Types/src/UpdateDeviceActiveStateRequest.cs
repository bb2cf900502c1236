/*
 * Pairs one device's active flag with a sequence of per-hardware-set active-state requests.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types;

public class UpdateDeviceActiveStateRequest
{
	public Guid DeviceGuid { get; set; }

	public bool IsActive { get; set; }

	public IEnumerable<UpdateHardwareSetActiveStateRequest> UpdateHardwareSetActiveStateRequests { get; set; }
}
