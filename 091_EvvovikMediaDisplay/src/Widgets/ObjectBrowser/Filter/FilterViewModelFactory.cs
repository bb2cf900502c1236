/*
 * Builds filter view models whose removal action deletes that element's filter from the media
 * frame model supplied at construction.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    internal class FilterViewModelFactory
    {
        private readonly IMediaFrameModel _mediaFrameModel;

        public FilterViewModelFactory(IMediaFrameModel mediaFrameModel)
        {
            _mediaFrameModel = mediaFrameModel;
        }

        public ViewFilterViewModel ToFilterViewModel(IFilterChainElement filter)
        {
            // The lambda captures filter, so removal affects only this element's filter; the
            // IFilterHost cast runs when the action is invoked, not when the view model is built.
            return new ViewFilterViewModel(filter, () => ((IFilterHost)_mediaFrameModel).Remove(new IOwsViewFilter[] { filter.Filter }));
        }
    }
}
