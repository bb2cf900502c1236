/*
 * Pairs a hardware component Guid with its requested active flag.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types;

public class UpdateHardwareComponentActiveStateRequest
{
	public Guid HardwareComponentGuid { get; set; }

	public bool IsActive { get; set; }
}
