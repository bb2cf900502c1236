using System.Collections.Specialized;
using Microsoft.Practices.Prism.Regions;
using VelnoLin.Shell.Docking;
using VelnoLin.Shell.Layout;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// The region adapter of the shell's docking area: a region on an <see cref="OwsContentControl"/> docks its views.
    /// </summary>
    public interface IDockHostAdapter : IRegionAdapter
    {
        /// <summary>
        /// The adapter as the region adapter mappings take it.
        /// </summary>
        IRegionAdapter ToRegionAdapter();
    }

    /// <summary>
    /// Puts a <see cref="DockHost"/> into the region's <see cref="OwsContentControl"/> and docks the region's dockable
    /// views there: views added to the region are docked, views removed are undocked.
    /// </summary>
    public class DockHostAdapter : OwsRegionAdapterBase<OwsContentControl>, IDockHostAdapter
    {
        protected override void Adapt(OwsRegion region, OwsContentControl regionTarget)
        {
            var dockHost = new DockHost();
            regionTarget.Content = dockHost;
            foreach (var view in region.Views)
            {
                Dock(dockHost, view);
            }

            region.Views.CollectionChanged += (sender, args) =>
            {
                if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    dockHost.Items.Clear();
                    return;
                }

                if (args.OldItems != null)
                {
                    foreach (var view in args.OldItems)
                    {
                        dockHost.Undock(view as DockAbleView);
                    }
                }

                if (args.NewItems != null)
                {
                    foreach (var view in args.NewItems)
                    {
                        Dock(dockHost, view);
                    }
                }
            };
        }

        private static void Dock(DockHost dockHost, object view)
        {
            if (view is DockAbleView dockAbleView)
            {
                dockHost.Dock(dockAbleView);
            }
        }
    }
}
