using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.Sidexis.Business.Common.Media
{
    /// <summary>
    /// The volume and tree members the wrapper forwards like the others: volume data and children
    /// go to the wrapped volume, saving the tree goes through the wrapped volume's root (as the
    /// patient members do).
    /// </summary>
    public abstract partial class EvvovikVolumeModel
    {
        public byte[] GetContinuousVolumeBuffer()
        {
            return InternalVolume.GetContinuousVolumeBuffer();
        }

        public bool VolumeFitsInContinuousBuffer()
        {
            return InternalVolume.VolumeFitsInContinuousBuffer();
        }

        public void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool anonymize)
        {
            InternalVolume.Import(volumeHeader, acquisitionInfoSource, data, anonymize);
        }

        public void AddChild(IMediaBaseModel child)
        {
            InternalVolume.AddChild(child);
        }

        public List<IMediaBaseModel> SaveTree(bool keepMediaStateIncomplete = false)
        {
            return InternalVolume.RootNode.SaveTree(keepMediaStateIncomplete);
        }
    }
}
