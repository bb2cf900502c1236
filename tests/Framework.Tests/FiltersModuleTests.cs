using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    public class FiltersModuleTests
    {
        /// <summary>Finds a filter through the factories in the container, by the handle's name.</summary>
        private sealed class FactoryFilterLocator : IFilterLocator
        {
            private readonly IOwsContainer _container;

            public FactoryFilterLocator(IOwsContainer container) => _container = container;

            /// <summary>
            /// Answers by trying to build the filter, so a null from the factory counts as no
            /// filter.
            /// </summary>
            public bool HasFilter(IFilterHandle filterHandle) => TryGetViewFilterInstance(filterHandle) != null;

            /// <summary>
            /// Null when no factory has the handle's name or that factory returns no filter for the
            /// handle.
            /// </summary>
            public IOwsViewFilter TryGetViewFilterInstance(IFilterHandle filterHandle) =>
                _container.ResolveAll<IOwsFilterFactory<IOwsViewFilter>>().FirstOrDefault(f => f.Name == filterHandle.Name)?.CreateFilter(filterHandle);
        }

        [Fact]
        public void FiltersModule_RegistersFiltersFactoriesAndWidgets_AndWarmsUpTheMedianFilterAtStartUp()
        {
            var container = new OwsContainer();
            // Registered before LoadModules, so it is already in the container when the module's
            // phases run.
            container.RegisterSingletonInstance<IFilterLocator>(new FactoryFilterLocator(container));

            var loaded = new OwsModuleLoader(new ModuleInitializationService())
                .LoadModules(container, new[] { typeof(Module).Assembly }, new ModuleFilter(), "Client");

            Assert.Equal(new[] { "Evvovik.Filters" }, loaded.Select(m => m.ModuleName));
            Assert.IsType<MedianFilter>(container.Resolve<IOwsViewFilter>(nameof(MedianFilter)));
            Assert.IsType<InversionFilter>(container.Resolve<IOwsViewFilter>(nameof(InversionFilter)));
            var factories = container.ResolveAll<IOwsFilterFactory<IOwsViewFilter>>().ToList();
            // Sorted so the check does not depend on the order ResolveAll returns factories in.
            Assert.Equal(new[] { "CLAHEFilter", "InversionFilter", "LowPassFilter", "MedianFilter", "ReliefFilter", "UnsharpFilter" },
                factories.Select(f => f.Name).OrderBy(n => n));
            // The unsharp factory takes only unsharp parameters.
            var unsharpFactory = factories.Single(f => f.Name == "UnsharpFilter");
            Assert.IsType<UnsharpFilter>(unsharpFactory.CreateFilter(new UnsharpFilterParameters()));
            // Parameters of another filter give null rather than an exception.
            Assert.Null(unsharpFactory.CreateFilter(new MedianFilterParameters()));
            // Eight of the catalog's widget registrations come from the filters namespace.
            Assert.Equal(8, container.Resolve<VelnoLin.Shell.Widgets.WidgetCatalog>().Registrations.Count(r => r.WidgetType.Namespace == "Evvovik.Business.Filters"));
        }
    }
}
