using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism.Regions;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Base of the shell's region adapters: makes an <see cref="OwsRegion"/> for a control of type
    /// <typeparamref name="TControl"/> and lets the control show the region's views.
    /// </summary>
    public abstract class OwsRegionAdapterBase<TControl> : IRegionAdapter
        where TControl : class
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            if (!(regionTarget is TControl control))
            {
                throw new ArgumentException($"The region '{regionName}' needs a {typeof(TControl).Name}, not a {regionTarget?.GetType().Name ?? "null"}.", nameof(regionTarget));
            }

            var region = new OwsRegion(regionName);
            Adapt(region, control);
            return region;
        }

        /// <summary>
        /// The adapter as the region adapter mappings take it.
        /// </summary>
        public IRegionAdapter ToRegionAdapter()
        {
            return this;
        }

        protected abstract void Adapt(OwsRegion region, TControl regionTarget);
    }

    /// <summary>
    /// A content control shows the region's active view.
    /// </summary>
    public class OwsContentControlRegionAdapter : OwsRegionAdapterBase<ContentControl>
    {
        protected override void Adapt(OwsRegion region, ContentControl regionTarget)
        {
            regionTarget.Content = region.ActiveView;
            region.ActiveViewChanged += (sender, args) => regionTarget.Content = region.ActiveView;
        }
    }

    /// <summary>
    /// An items control shows all views of the region.
    /// </summary>
    public class OwsItemsControlRegionAdapter : OwsRegionAdapterBase<ItemsControl>
    {
        protected override void Adapt(OwsRegion region, ItemsControl regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
        }
    }

    /// <summary>
    /// A selector shows all views of the region with the active view selected; selecting a view activates it.
    /// </summary>
    public class OwsSelectorRegionAdapter : OwsRegionAdapterBase<Selector>
    {
        protected override void Adapt(OwsRegion region, Selector regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
            regionTarget.SelectedItem = region.ActiveView;
            region.ActiveViewChanged += (sender, args) => regionTarget.SelectedItem = region.ActiveView;
            regionTarget.SelectionChanged += (sender, args) =>
            {
                var selected = regionTarget.SelectedItem;
                if (selected != null && region.Views.Contains(selected))
                {
                    region.Activate(selected);
                }
            };
        }
    }

    /// <summary>
    /// The content control of the shell that holds a dock (see <see cref="Contracts.Layout.IDockHostAdapter"/>).
    /// </summary>
    public class OwsContentControl : ContentControl
    {
    }
}
