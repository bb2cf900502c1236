/*
 * Contract for a provider of one 3D layout type: it tests a volume container, estimates memory
 * cost, creates volume projection frames, optionally integrating an existing frame, and restores
 * frames from frame models.
 */
namespace Evvovik.Imaging3D.LayoutProviders
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Tools.Extensions.Memory;
    using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
    using System.Collections.Generic;

    /// <summary>
    /// Covariant, so a provider of a derived layout also serves where a provider of a base layout
    /// is expected.
    /// </summary>
    public interface IImaging3DLayoutProvider<out TImaging3DLayout>
        where TImaging3DLayout : IImaging3DLayout
    {
        TImaging3DLayout Layout { get; }

        IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume);

        IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate);

        bool CanCreate(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer volumeContainer);

        IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume);

        void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels);
    }
}
