using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization
{
    /// <summary>
    /// Remembers brightness, contrast, gamma and the filter chain of one kind of frame, so a new frame of that kind gets the same settings.
    /// </summary>
    public sealed class BCGFilterMapping
    {
        private readonly List<IFilterChainElement> _storedFilters = new List<IFilterChainElement>();

        private bool _hasStoredBcg;

        private double _brightness;

        private double _contrast;

        private double _gamma;

        /// <summary>
        /// Whether brightness, contrast and gamma have been stored since the last <see cref="Reset"/>.
        /// </summary>
        public bool HasStoredSettings => _hasStoredBcg;

        public IReadOnlyList<IFilterChainElement> StoredFilters => _storedFilters;

        /// <summary>
        /// Forgets the stored settings and filters.
        /// </summary>
        public void Reset()
        {
            _hasStoredBcg = false;
            _brightness = 0;
            _contrast = 0;
            _gamma = 0;
            _storedFilters.Clear();
        }

        /// <summary>
        /// Adds a filter to the stored chain, e.g. a filter every new frame of this kind starts with.
        /// </summary>
        public void AddFilterToStoredFilters(IFilterChainElement filter)
        {
            if (filter == null) throw new ArgumentNullException(nameof(filter));
            _storedFilters.Add(filter);
        }

        /// <summary>
        /// Readies a mapping read back from a stored session before frames load from it: stored
        /// filter elements the session could not restore (missing, or without their filter) are
        /// dropped, so loading the mapping never puts an empty element into a frame's chain.
        /// </summary>
        public void PrepareForSessionRestore()
        {
            _storedFilters.RemoveAll(element => element == null || element.Filter == null);
        }

        /// <summary>
        /// Stores brightness, contrast, gamma and the filter chain of the given frame; the stored chain is replaced by the frame's.
        /// </summary>
        public void StoreSettings(IMediaFrameModel mediaFrame)
        {
            if (mediaFrame == null) throw new ArgumentNullException(nameof(mediaFrame));
            _brightness = mediaFrame.Brightness;
            _contrast = mediaFrame.Contrast;
            _gamma = mediaFrame.Gamma;
            _hasStoredBcg = true;
            _storedFilters.Clear();
            if (mediaFrame.Filters != null)
                _storedFilters.AddRange(mediaFrame.Filters);
        }

        /// <summary>
        /// Applies the stored settings to the given frame. Brightness, contrast and gamma are set only once they were stored;
        /// the frame's filter chain is replaced by copies of the stored filters when a chain is stored.
        /// </summary>
        public void LoadSettings(IMediaFrameModel mediaFrame)
        {
            if (mediaFrame == null) throw new ArgumentNullException(nameof(mediaFrame));
            if (_hasStoredBcg)
            {
                mediaFrame.Brightness = _brightness;
                mediaFrame.Contrast = _contrast;
                mediaFrame.Gamma = _gamma;
            }
            if (_storedFilters.Count > 0)
            {
                // Each frame gets its own filter instances, so changing a filter of one frame leaves the other frames alone.
                mediaFrame.ClearFilters();
                mediaFrame.Add(_storedFilters.Select(element => (IFilterChainElement)new FilterChainElement(element.Filter.Copy(), element.IsActive)).ToList());
            }
        }
    }
}
