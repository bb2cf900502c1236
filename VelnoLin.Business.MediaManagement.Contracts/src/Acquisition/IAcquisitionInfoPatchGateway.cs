using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// Stores and reads corrections of the acquisition info of media.
    /// </summary>
    public interface IAcquisitionInfoPatchGateway
    {
        void StorePatch(IMediaBaseModel mediaBaseModel, AcquisitionInfoPatch acquisitionInfoPatch);

        AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(IMediaBaseModel mediaBaseModel);

        AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(Guid mediaGuid);
    }
}
