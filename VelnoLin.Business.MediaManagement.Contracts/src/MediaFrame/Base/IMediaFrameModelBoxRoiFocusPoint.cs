using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A volume frame whose focus point lies in a box region of interest of the volume;
    /// synchronizers and mappers replace its focus point.
    /// </summary>
    public interface IMediaFrameModelBoxRoiFocusPoint : IMediaFrameModel
    {
        new IBoxRoiFocusPoint FocusPoint { get; set; }

        IVolumeModel Volume { get; }
    }
}
