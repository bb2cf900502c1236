#region namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

#endregion

namespace Evvovik.Imaging3D.LayoutProviders
{
    /// <summary>
    ///     Helper for creating new Imaging3DLayouts: Don´t forget to dispose objects of this class after
    ///     a new layout was created and its image frames are no longer used
    /// </summary>
    public class LayoutHelper : IDisposable
    {
        #region imports

        /// <summary>
        /// Maps a frame saved from an earlier layout onto the frame of the same type in a new
        /// layout.
        /// </summary>
        private readonly IMediaFrameVolProjectionMapper _frameMapper;
        private readonly Imaging3DLayoutProviderFactory _layoutFactory;
        private readonly Imaging3DLayoutSettingsProvider _layoutSettingsProvider;
        /// <summary>
        /// One saved frame per frame type; a later frame of the same type replaces the earlier one.
        /// Entries stay until Dispose, so they also feed later swaps made by this helper.
        /// </summary>
        private readonly Dictionary<MFType, IMediaFrameVolProjection> _savedFrames;

        #endregion

        #region ctor

        public LayoutHelper(Imaging3DLayoutProviderFactory layoutFactory, IMediaFrameVolProjectionMapper frameMapper, IWorkspaceBCGFilterSynchronizer bcgFilterSynchronizer)
        {
            _frameMapper = frameMapper;
            _layoutFactory = layoutFactory;
            _layoutSettingsProvider = new Imaging3DLayoutSettingsProvider(bcgFilterSynchronizer);
            _savedFrames = new Dictionary<MFType, IMediaFrameVolProjection>();
        }

        #endregion

        #region public methods

        /// <summary>
        ///     Creates a layout provider that creates a specific type of 3D image layout.
        /// </summary>
        /// <param name="modus">determines the type of 3D image layout.</param>
        public IImaging3DLayoutProvider<IImaging3DLayout> CreateLayoutProvider(Imaging3DLayoutModus modus)
        {
            return _layoutFactory.Create(modus);
        }

        /// <summary>
        ///     Updates the provided media frame dependent on the provided modus.
        /// </summary>
        /// <param name="modus">determines the type of 3D image layout.</param>
        /// <param name="availableMediaFrame">
        ///     The media frame which is to be updated.
        /// </param>
        /// <returns> The updated 3D image layout.</returns>
        public IImaging3DLayout UpdateLayout(Imaging3DLayoutModus modus, IMediaFrameVolProjection availableMediaFrame)
        {
            // No current frames exist here, so there are no settings to store and position guides
            // are initialized from an empty list.
            return SwapLayout(new List<IMediaFrameVolProjection>(), modus, availableMediaFrame);
        }

        /// <summary>
        ///     Creates the media frames for the provided volume dependent on the provided modus.
        /// </summary>
        /// <param name="modus">determines the type of 3D image layout.</param>
        /// <param name="volume">
        ///     The volume which is to be used.
        /// </param>
        /// <returns> The updated 3D image layout.</returns>
        public IImaging3DLayout UpdateLayout(Imaging3DLayoutModus modus, IVolumeModel volume)
        {
            return SwapLayout(new List<IMediaFrameVolProjection>(), modus, volume);
        }

        /// <summary>
        ///     Updates the provided layout dependent on the provided modus. All media frames
        ///     of the provided layout are re-used.
        /// </summary>
        /// <param name="sourceLayout">
        ///     The 3D image layout which is to be updated.
        /// </param>
        /// <param name="modus">determines the type of 3D image layout.</param>
        /// <returns> The updated 3D image layout.</returns>
        public IImaging3DLayout UpdateLayout(IImaging3DLayout sourceLayout, Imaging3DLayoutModus modus)
        {
            // Copied before the swap so that the old frames can still hand their settings over
            // after the provider builds the new layout.
            var mediaFrames = sourceLayout.MediaFrames.ToList();

            foreach (var mf in sourceLayout.MediaFrames)
            {
                _savedFrames[mf.GetMFType()] = mf;
            }

            // The source layout needs at least one frame whose MediaRoot is an IVolumeModel;
            // otherwise First throws.
            var volume = sourceLayout.MediaFrames.Select(mf => mf.MediaRoot).OfType<IVolumeModel>().First();
            return SwapLayout(mediaFrames, modus, volume);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        ///     Dispose method of the LayoutHelper
        /// </summary>
        public void Dispose()
        {
            // Only drops the references to saved frames; the frames themselves are not disposed
            // here.
            _savedFrames.Clear();
        }

        #endregion

        #region private methods

        private IImaging3DLayout SwapLayout(IList<IMediaFrameVolProjection> currentMediaFrames, Imaging3DLayoutModus modus,
            IMediaFrameVolProjection availableMediaFrame)
        {
            IImaging3DLayoutProvider<IImaging3DLayout> provider = _layoutFactory.Create(modus);

            // The new frames are materialized once so that the settings are applied to these same
            // instances.
            var mediaFrames = provider.Create(availableMediaFrame.Volume, availableMediaFrame).ToList();
            IImaging3DLayout layout = provider.Layout;
            return DoSwapLayout(currentMediaFrames, mediaFrames, layout);
        }

        private IImaging3DLayout SwapLayout(IList<IMediaFrameVolProjection> currentMediaFrames, Imaging3DLayoutModus modus,
            IVolumeModel volumeToUse)
        {
            IImaging3DLayoutProvider<IImaging3DLayout> provider = _layoutFactory.Create(modus);
            var mediaFrames = provider.Create(volumeToUse).ToList();
            IImaging3DLayout layout = provider.Layout;
            return DoSwapLayout(currentMediaFrames, mediaFrames, layout);
        }


        private IImaging3DLayout DoSwapLayout(IList<IMediaFrameVolProjection> currentMediaFrames, IList<IMediaFrameVolProjection> newMediaFrames, IImaging3DLayout newLayout)
        {
            // Settings and guides are applied first; the mapping from saved frames below then runs
            // on frames that already carry them.
            SyncLayoutSettings(currentMediaFrames, newMediaFrames);

            foreach (var newMf in newLayout.MediaFrames)
            {
                // Only new frames whose type matches a saved frame are mapped; the others keep
                // what the provider created.
                if (_savedFrames.TryGetValue(newMf.GetMFType(), out var savedFrame))
                {
                    // Filters on the saved frame are cleared before it is mapped onto the new
                    // frame.
                    savedFrame.ClearFilters();
                    _frameMapper.Map(savedFrame, newMf, false);
                }
            }

            return newLayout;
        }
        
        private void SyncLayoutSettings(IList<IMediaFrameVolProjection> oldMediaFrameModels, IList<IMediaFrameVolProjection> newMediaFrameModels)
        {
            _layoutSettingsProvider.StoreSettings(oldMediaFrameModels);

            // The guide state is read from the old frames before the stored settings are applied
            // to the new ones.
            var positionGuidesAreActivated = oldMediaFrameModels.ArePositionGuidesActivated();
            _layoutSettingsProvider.TakeOverStoredSettings(newMediaFrameModels);
            newMediaFrameModels.InitializePositionGuides(positionGuidesAreActivated);
        }

        #endregion
    }
}
