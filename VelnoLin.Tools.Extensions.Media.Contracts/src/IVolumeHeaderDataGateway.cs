using System;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Reads a stored volume's header without loading its voxel data.
    /// </summary>
    public interface IVolumeHeaderDataGateway
    {
        /// <summary>
        /// The header of the volume with volumeGuid; null when none is stored for it.
        /// </summary>
        VolumeHeader? TryLoadVolumeHeader(Guid volumeGuid);
    }
}
