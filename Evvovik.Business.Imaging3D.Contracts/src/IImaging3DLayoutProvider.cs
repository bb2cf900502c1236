using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Memory;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Builds the frames of one layout for a volume. Covariant in the layout type, so a provider
    /// of a derived layout serves where a provider of IImaging3DLayout is expected.
    /// </summary>
    public interface IImaging3DLayoutProvider<out TImaging3DLayout>
        where TImaging3DLayout : IImaging3DLayout
    {
        /// <summary>
        /// The layout holding the frames of the last Create or Restore.
        /// </summary>
        TImaging3DLayout Layout { get; }

        IEnumerable<IMediaFrameModel> Create(IVolumeModel volume);

        /// <summary>
        /// Builds the layout frames, reusing the existing frame where the layout can.
        /// </summary>
        IEnumerable<IMediaFrameModel> Create(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate);

        /// <summary>
        /// Whether the layout's frames can be built for the volume, checked before it is loaded.
        /// </summary>
        bool CanCreate(IVolumeContainer volumeContainer);

        /// <summary>
        /// The memory cost of Create for the volume.
        /// </summary>
        IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume);

        /// <summary>
        /// Rebuilds the layout from stored (restored) frames instead of creating new ones.
        /// </summary>
        void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels);
    }
}
