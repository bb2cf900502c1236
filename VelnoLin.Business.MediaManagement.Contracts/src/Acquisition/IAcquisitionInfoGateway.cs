using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// Reads the acquisition info of media.
    /// </summary>
    public interface IAcquisitionInfoGateway
    {
        IAcquisitionInfoSource TryGetAcquisitionInfoSource(IMediaBaseModel mediaBaseModel);

        IAcquisitionInfoSource TryGetAcquisitionInfoSource(Guid mediaGuid);
    }
}
