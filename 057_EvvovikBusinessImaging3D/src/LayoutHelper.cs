/*
 * Builds 3D imaging layouts for a requested mode and carries state from the previous layout into
 * the new one. Each UpdateLayout overload asks the factory for a provider of that mode and lets it
 * create frames from a volume or frame. DoSwapLayout then syncs layout settings and position
 * guides from the old frames, and maps earlier saved frames onto new frames of the same type. Only
 * the overload taking a source layout fills _savedFrames, keyed by frame type. Those entries stay
 * across later swaps until Dispose clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Business.Imaging3D
{
    public class LayoutHelper : IDisposable
    {
        /// <summary>
        /// Used in DoSwapLayout to map a saved frame onto the new frame that has the same MFType.
        /// </summary>
        private readonly IMediaFrameVolProjectionMapper _frameMapper;
        private readonly IImaging3DLayoutProviderFactory _layoutFactory;

        /// <summary>
        /// Created here from the BCG filter synchronizer rather than injected; SyncLayoutSettings
        /// uses it to store settings from outgoing frames and apply them to incoming ones.
        /// </summary>
        private readonly Imaging3DLayoutSettingsProvider _layoutSettingsProvider;
        /// <summary>
        /// Holds the last frame seen per MFType from a source layout; a later source layout
        /// overwrites entries of the same type, while entries of other types persist.
        /// </summary>
        private readonly Dictionary<MFType, IMediaFrameModel> _savedFrames;

        public LayoutHelper(IImaging3DLayoutProviderFactory layoutFactory, IMediaFrameVolProjectionMapper frameMapper,
            IWorkspaceBCGFilterSynchronizer bcgFilterSynchronizer)
        {
            _layoutFactory = layoutFactory;
            _frameMapper = frameMapper;
            _layoutSettingsProvider = new Imaging3DLayoutSettingsProvider(bcgFilterSynchronizer);
            _savedFrames = new Dictionary<MFType, IMediaFrameModel>();
        }

        public IImaging3DLayoutProvider<IImaging3DLayout> CreateLayoutProvider(Imaging3DLayoutModus modus)
        {
            return _layoutFactory.Create(modus);
        }

        public IImaging3DLayout UpdateLayout(Imaging3DLayoutModus modus, IMediaFrameVolProjection availableMediaFrame)
        {
            // Passes an empty frame list, so SyncLayoutSettings sees no old frames and passes true
            // for the position-guide flag.
            return SwapLayout(new List<IMediaFrameModel>(), modus, availableMediaFrame);
        }

        public IImaging3DLayout UpdateLayout(Imaging3DLayoutModus modus, IVolumeModel volume)
        {
            return SwapLayout(new List<IMediaFrameModel>(), modus, volume);
        }

        /// <summary>
        ///     creates a new layout
        /// </summary>
        public IImaging3DLayout UpdateLayout(IImaging3DLayout sourceLayout, Imaging3DLayoutModus modus)
        {
            // Remembers each outgoing frame by type so DoSwapLayout can map it onto the matching
            // frame of the new layout; if two frames share a type, the later one wins.
            sourceLayout.MediaFrames.ForEach(mf => { _savedFrames[mf.GetMFType()] = mf; });

            // First() throws InvalidOperationException when no frame's MediaRoot is an
            // IVolumeModel, so the source layout must hold at least one volume-backed frame.
            var firstAvailableMediaFrame =
                sourceLayout.MediaFrames.Select(mf => mf.MediaRoot).OfType<IVolumeModel>().First();

            var frames = sourceLayout.MediaFrames.ToList();
            return SwapLayout(frames, modus, firstAvailableMediaFrame);
        }

        private IImaging3DLayout SwapLayout(IList<IMediaFrameModel> currentMediaFrames, Imaging3DLayoutModus modus,
            IMediaFrameVolProjection availableMediaFrame)
        {
            var layoutProvider = _layoutFactory.Create(modus);

            // The given frame must also be an IMediaFrameModel or the cast throws; its MediaRoot
            // becomes the volume, or null if it is not an IVolumeModel.
            var newMediaFrames =
                layoutProvider.Create(((IMediaFrameModel)availableMediaFrame).MediaRoot as IVolumeModel,
                        availableMediaFrame)
                    .ToList();

            var newLayout = layoutProvider.Layout;

            return DoSwapLayout(modus, currentMediaFrames, newMediaFrames, newLayout);
        }

        private IImaging3DLayout SwapLayout(IList<IMediaFrameModel> currentMediaFrames, Imaging3DLayoutModus modus,
            IVolumeModel volumeToUse)
        {
            var layoutProvider = _layoutFactory.Create(modus);

            var newMediaFrames = layoutProvider.Create(volumeToUse).ToList();

            var newLayout = layoutProvider.Layout;

            return DoSwapLayout(modus, currentMediaFrames, newMediaFrames, newLayout);
        }

        private IImaging3DLayout DoSwapLayout(Imaging3DLayoutModus modus, IList<IMediaFrameModel> currentMediaFrames,
            IList<IMediaFrameModel> newMediaFrames, IImaging3DLayout newLayout)
        {
            // Settings are synced before saved frames are mapped, so whatever Map writes lands
            // after the taken-over settings.
            SyncLayoutSettings(modus, currentMediaFrames, newMediaFrames);

            foreach (var mf in newLayout.MediaFrames)
                if (_savedFrames.TryGetValue(mf.GetMFType(), out var savedMediaFrame))
                {
                    // Filters on the saved frame are cleared before Map reads it.
                    savedMediaFrame.ClearFilters();
                    _frameMapper.Map((IMediaFrameVolProjection)savedMediaFrame, (IMediaFrameVolProjection)mf, false);
                }

            return newLayout;
        }

        private void SyncLayoutSettings(Imaging3DLayoutModus layoutModus,
            IList<IMediaFrameModel> oldMediaFrameModels, IList<IMediaFrameModel> newMediaFrameModels)
        {
            _layoutSettingsProvider.StoreSettings(layoutModus, oldMediaFrameModels);

            // Read from the old frames before TakeOverStoredSettings touches the new ones; a null
            // or empty old list counts as initialized.
            var oldPositionGuidesAreInitialized = oldMediaFrameModels.IsNullOrEmpty() ||
                                                  oldMediaFrameModels.ArePositionGuidesActivated();

            _layoutSettingsProvider.TakeOverStoredSettings(layoutModus, newMediaFrameModels);

            // If the position guides were already prepared just leave them as they are.
            newMediaFrameModels.InitializePositionGuides(oldPositionGuidesAreInitialized);
        }

        #region IDisposable

        /// <summary>
        /// Only empties the saved-frame map; the factory, mapper and settings provider are left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            _savedFrames.Clear();
        }

        #endregion
    }
}
