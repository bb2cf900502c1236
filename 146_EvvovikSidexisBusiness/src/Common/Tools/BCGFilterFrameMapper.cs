using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization;
using VelnoLin.Business.MediaManagement.Filters;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// This mapper stores and loads all bcg-filter settings in 3 diffenrent scenarios:
    /// 1. Thin-Projection (e.g. ap, ..) to thick-slice (e.g. thick-coronal, ..)
    /// 2. Panorama-view to thin-projection (e.g. thick-coronal, ..)
    /// 3. All kinds of projection to cephalometric-view
    /// If there is any filter missing while loading the settings, the standard filter settings from the view filters will be used for this filter
    /// </summary>
    public class BCGFilterFrameMapper
    {
        #region Private Fields

        private readonly IFilterLocator _filterLocator;
        private BCGFilterMapping _thinProjectionMapping;
        private BCGFilterMapping _cephMapping;
        private BCGFilterMapping _panoramaMapping;
        private bool _initialized;

        #endregion

        #region Construction and Destruction

        public BCGFilterFrameMapper(IFilterLocator filterLocator)
        {
            _filterLocator = filterLocator;
            _panoramaMapping = new BCGFilterMapping();
            _cephMapping = new BCGFilterMapping();
            _thinProjectionMapping = new BCGFilterMapping();
        }

        #endregion

        #region Public Functions

        /// <summary>Removes all mapping settings of the filters.</summary>
        public void RemoveSettings()
        {
            _thinProjectionMapping.Reset();
            _panoramaMapping.Reset();
            _cephMapping.Reset();
        }

        /// <summary>
        ///     Maps setting from the current frame to the new one, so changes of the bcg filter settings are kept
        ///     while changing the frametype.
        /// </summary>
        /// <param name="currentMediaFrame">Contains the values of the current bcg-filter settings.</param>
        /// <param name="newMediaFrame">Contains the new settings of the bcg-filter settings.</param>
        public void MapSettingsForSpecificMediaFrameType(IMediaFrameModel currentMediaFrame, IMediaFrameModel newMediaFrame)
        {
            // On first use only, the panorama and ceph mappings get an active unsharp filter
            // stored, so loading into those views yields unsharp filtering before anything was
            // stored. The thin-projection mapping gets none.
            if (!_initialized)
            {
                _panoramaMapping.AddFilterToStoredFilters(CreateUnsharpFilter(true));
                _cephMapping.AddFilterToStoredFilters(CreateUnsharpFilter(true));
                _initialized = true;
            }

            // The checks run in this order, so a frame that is both thin and panorama counts as
            // thin. A frame matching none of the three stores nothing.
            if (currentMediaFrame.ToProjectionType() == ProjectionType.Thin)
            {
                _thinProjectionMapping.StoreSettings(currentMediaFrame);
            }
            else if (currentMediaFrame.GetMFType() == MFTypes.Panorama)
            {
                _panoramaMapping.StoreSettings(currentMediaFrame);
            }
            else if (currentMediaFrame is IMediaFrameVolThickSliceModel)
            {
                _cephMapping.StoreSettings(currentMediaFrame);
            }

            // Loading comes after storing, so when both frames fall in the same group, the new
            // frame gets the settings just taken from the current one. A new frame matching no
            // group keeps its own filters.
            if (newMediaFrame.ToProjectionType() == ProjectionType.Thin)
            {
                _thinProjectionMapping.LoadSettings(newMediaFrame);
            }
            else if (newMediaFrame.GetMFType() == MFTypes.Panorama)
            {
                _panoramaMapping.LoadSettings(newMediaFrame);
            }
            else if (newMediaFrame is IMediaFrameVolThickSliceModel)
            {
                _cephMapping.LoadSettings(newMediaFrame);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// The filter comes from the locator's view filter with default unsharp parameters. Its
        /// on/off state is carried separately by the chain element.
        /// </summary>
        private FilterChainElement CreateUnsharpFilter(bool active)
        {
            var unsharpFilter = _filterLocator.TryGetViewFilterInstance(new UnsharpFilterParameters());
            var unsharpFilterChainElement = new FilterChainElement(unsharpFilter, active);
            return unsharpFilterChainElement;
        }

        #endregion
    }
}
