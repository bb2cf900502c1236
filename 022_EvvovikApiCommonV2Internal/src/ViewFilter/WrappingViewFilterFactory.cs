/*
 * Creates view filters for the media filter system from an API FilterRegistrationInfo, and its
 * Name and Key both return the registration's FilterKey. Each created filter is an API filter
 * wrapped in a WrappingViewFilter. A FilterUpdater is linked to that wrapper, and the filter is
 * restored from saved parameters when the handle carries them.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    class WrappingViewFilterFactory : IOwsFilterFactory<VelnoLin.Business.MediaManagement.Contracts.Filters.IOwsViewFilter>
    {
        private readonly ILoggerService _loggerService;
        private readonly IControlFactory _controlFactory;
        private readonly FilterRegistrationInfo _filterRegistrationInfo;

        public WrappingViewFilterFactory(IControlFactory controlFactory, FilterRegistrationInfo filterRegistrationInfo, ILoggerService loggerService)
        {
            _controlFactory = controlFactory;
            _filterRegistrationInfo = filterRegistrationInfo;
            _loggerService = loggerService;
        }

        public string Name => _filterRegistrationInfo.FilterKey;

        public string Key => _filterRegistrationInfo.FilterKey;

        public VelnoLin.Business.MediaManagement.Contracts.Filters.IOwsViewFilter CreateFilter(IFilterHandle filterHandle)
        {
            return CreateFilterInternal(filterHandle);
        }
        internal WrappingViewFilter CreateFilterInternal(IFilterHandle filterHandle)
        {
            // The updater is handed to the API factory before the wrapper exists and gets its
            // AssociatedFilter only afterwards. An updater call made inside
            // FilterFactoryWithParams would therefore run before that link is set.
            var filterUpdater = new FilterUpdater();
            var viewFilter = _filterRegistrationInfo.FilterFactoryWithParams(filterUpdater);
            var wrappingFilter = new WrappingViewFilter(_loggerService, _controlFactory, filterHandle, viewFilter);

            filterUpdater.AssociatedFilter = wrappingFilter;

            // Only a GenericFilterHandle carries serialized parameters, and those are restored
            // after wrapping. With any other handle, the filter keeps the state its factory gave
            // it.
            if (filterHandle is GenericFilterHandle genericFilterHandle)
            {
                viewFilter.Restore(genericFilterHandle.SerializedParams);
            }

            return wrappingFilter;
        }
    }
}
