using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Places the views of the layout manager into the shell: every control of the shell that names layout regions
    /// (<see cref="LayoutRegion.Categories"/>) becomes a region through the region adapter mapped to its control type,
    /// and each registered view goes into the region of its category. A view registered, shown again or made the
    /// current workspace comes to the front of its region; an unregistered view leaves it. Visibility controllers
    /// register and unregister their views as the workflow phase changes, so the shell follows the phases too.
    /// </summary>
    public class ShellLayoutPresenter
    {
        private readonly LayoutManager _layoutManager;
        private readonly Dictionary<ContextCategory, OwsRegion> _regions = new Dictionary<ContextCategory, OwsRegion>();
        private readonly Dictionary<LayoutableView, OwsRegion> _placed = new Dictionary<LayoutableView, OwsRegion>();
        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        public ShellLayoutPresenter(ILayoutManager layoutManager, IOwsRegionAdapterMappings regionAdapterMappings, FrameworkElement shell)
        {
            if (regionAdapterMappings == null)
            {
                throw new ArgumentNullException(nameof(regionAdapterMappings));
            }

            _layoutManager = layoutManager as LayoutManager
                ?? throw new ArgumentException("The shell places the views of the shell's layout manager.", nameof(layoutManager));
            _dispatcher = (shell ?? throw new ArgumentNullException(nameof(shell))).Dispatcher;

            foreach (var host in Descendants(shell))
            {
                var categories = LayoutRegion.ParseCategories(LayoutRegion.GetCategories(host));
                if (categories.Count == 0)
                {
                    continue;
                }

                var adapter = regionAdapterMappings.GetMapping(host.GetType()) as IRegionAdapter
                    ?? throw new InvalidOperationException($"No region adapter is mapped for the shell's {host.GetType().Name}.");
                var region = (OwsRegion)adapter.Initialize(host, LayoutRegion.GetCategories(host));
                foreach (var category in categories)
                {
                    _regions.Add(category, region);
                }
            }

            _layoutManager.ViewRegistered += view => OnUiThread(() => Place(view));
            _layoutManager.ViewUnregistered += view => OnUiThread(() => Remove(view));
            _layoutManager.ViewShowRequested += view => OnUiThread(() => BringToFront(view));
            _layoutManager.CurrentWorkspaceChanged += view => OnUiThread(() => BringToFront(view));

            foreach (var view in _layoutManager.GetRegisteredViews())
            {
                Place(view);
            }

            BringToFront(_layoutManager.CurrentWorkspace);
        }

        /// <summary>
        /// The categories the shell has a region for.
        /// </summary>
        public IEnumerable<ContextCategory> Categories => _regions.Keys;

        private void Place(LayoutableView view)
        {
            if (_placed.ContainsKey(view))
            {
                return;
            }

            // A view is an element of one parent only: a view of several categories goes into the first region found.
            var region = view.ContextCategory.Parts.Select(category => _regions.TryGetValue(category, out var r) ? r : null).FirstOrDefault(r => r != null);
            if (region == null)
            {
                return;
            }

            _placed.Add(view, region);
            region.Add(view.View);
            if (!_layoutManager.IsWorkspaceCategory(view.ContextCategory) || ReferenceEquals(_layoutManager.CurrentWorkspace, view))
            {
                region.Activate(view.View);
            }
        }

        private void Remove(LayoutableView view)
        {
            if (_placed.TryGetValue(view, out var region))
            {
                _placed.Remove(view);
                region.Remove(view.View);
            }
        }

        private void BringToFront(LayoutableView view)
        {
            if (view != null && _placed.TryGetValue(view, out var region))
            {
                region.Activate(view.View);
            }
        }

        private void OnUiThread(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(action);
            }
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject element)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
