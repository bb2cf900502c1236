/*
 * Collects view filter registrations from API callers, then turns each one into a
 * WrappingViewFilterFactory that is registered in the container under its filter key.
 * RegisterFilter only records and validates entries. RegisterFiltersInOws builds factories only
 * for the entries present when it runs. A static singleton exposes the built factories so
 * deserialization of WrappingViewFilter can find a factory by its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.ViewFilter;


namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{   
    class ViewFilterRegistrar : IViewFilterRegistrar
    {
        private static readonly object SingletonCreationLock = new object();

        /// <summary>
        /// Set by the first constructor call and read by GetViewFilterFactoryForDeserialization.
        /// </summary>
        private static ViewFilterRegistrar _singleton;

        private readonly IOwsContainer _owsContainer;
        private readonly ILoggerService _loggerService;
        private readonly IControlFactory _controlFactory;

        private readonly List<FilterRegistrationInfo> _filterRegistrationInfo;
        private readonly List<WrappingViewFilterFactory> _viewFilterFactories;

        /// <summary>
        /// Requires that a registrar has been constructed and that RegisterFiltersInOws has run;
        /// Single throws when no factory or more than one factory has the key, so duplicate filter
        /// keys make deserialization fail.
        /// </summary>
        internal static WrappingViewFilterFactory GetViewFilterFactoryForDeserialization(string filterKey)
        {
            return _singleton._viewFilterFactories.Single(wrappingViewFilterFactory => wrappingViewFilterFactory.Key == filterKey);
        }

        public ViewFilterRegistrar(IOwsContainer owsContainer, ILoggerService loggerService, IControlFactory controlFactory)
        {
            _owsContainer = owsContainer;
            _loggerService = loggerService;
            _controlFactory = controlFactory;
            _filterRegistrationInfo = new List<FilterRegistrationInfo>();
            _viewFilterFactories = new List<WrappingViewFilterFactory>();

            // Only one instance may ever be constructed; a second construction throws, because
            // _singleton is never cleared.
            lock (SingletonCreationLock)
            {
                if (_singleton != null)
                {
                    throw new Exception("ViewFilterRegistrar singleton is already instanciated.");
                }
                _singleton = _singleton ?? this;
            }
        }

        public IReadOnlyCollection<FilterRegistrationInfo> FilterInfos => _filterRegistrationInfo;

        /// <summary>
        /// Checks that the info is present, the key is not blank and the factory delegate is set; a
        /// duplicate key is not rejected here.
        /// </summary>
        public void RegisterFilter(FilterRegistrationInfo filterInfo)
        {
            Assertion.NotNull(filterInfo, () => filterInfo);
            Assertion.NotNullOrWhiteSpace(filterInfo.FilterKey, () => filterInfo.FilterKey);
            Assertion.NotNull(filterInfo.FilterFactoryWithParams, () => filterInfo.FilterFactoryWithParams);

            _filterRegistrationInfo.Add(filterInfo);
        }

        internal void RegisterFiltersInOws()
        {
            foreach (var filterRegistrationInfo in _filterRegistrationInfo)
            {
				// One factory is created per registration, in registration order, and kept for
				// lookup by key.
				var wrappingViewFilterFactory = new WrappingViewFilterFactory(_controlFactory, filterRegistrationInfo, _loggerService);
                _viewFilterFactories.Add(wrappingViewFilterFactory);

                // The lambda returns the factory captured in this iteration, so the container
                // always hands out that same factory instance for this key's filter-factory role.
                _owsContainer.Fluent(configuration =>
                { 
                    configuration
                        .Register(() => wrappingViewFilterFactory)
                        .AddToRoles<IOwsFilterFactory<IOwsViewFilter>>(filterRegistrationInfo.FilterKey);
                });
            }
        }
    } 
}
