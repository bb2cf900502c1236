/*
 * Registers, at bootstrap, which region adapter handles regions placed on each kind of WPF
 * control, resolving each adapter from the container and converting it with ToRegionAdapter.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Sidexis3G.BootstrapperConfigurations
{
    public class BootstrapperRegionAdapterMappingConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureRegionAdapterMappings(
            IOwsContainer container,
            IOwsRegionAdapterMappings mappings)
        {
            // OwsContentControl regions go to the dock host adapter, not to the content-control
            // adapter registered for ContentControl below.
            var dockHostAdapter = container.Resolve<IDockHostAdapter>();
            mappings.RegisterMapping(typeof(OwsContentControl), dockHostAdapter.ToRegionAdapter());
            mappings.RegisterMapping(typeof(ContentControl), container.Resolve<OwsContentControlRegionAdapter>().ToRegionAdapter());
            mappings.RegisterMapping(typeof(ItemsControl), container.Resolve<OwsItemsControlRegionAdapter>().ToRegionAdapter());
            // In WPF a Selector is also an ItemsControl, so it gets its own entry alongside the
            // ItemsControl mapping.
            mappings.RegisterMapping(typeof(Selector), container.Resolve<OwsSelectorRegionAdapter>().ToRegionAdapter());
        }
    }
}
