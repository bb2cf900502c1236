/*
 * Carries a hardware set's target active state plus per-component active-state requests; lacking a
 * parameterless constructor, each instance starts from all three constructor arguments.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types;

public class UpdateHardwareSetActiveStateRequest
{
    public UpdateHardwareSetActiveStateRequest(Guid hardwareSetGuid, bool isActive,
        IEnumerable<UpdateHardwareComponentActiveStateRequest> updateHardwareComponentActiveStateRequests)
    {
        HardwareSetGuid = hardwareSetGuid;
        IsActive = isActive;
        // Assigns the sequence as given without enumerating it.
        UpdateHardwareComponentActiveStateRequests = updateHardwareComponentActiveStateRequests;
    }


	public Guid HardwareSetGuid{ get; set; }


	public bool IsActive{ get; set; }


	public IEnumerable<UpdateHardwareComponentActiveStateRequest> UpdateHardwareComponentActiveStateRequests{ get; set; }

}
