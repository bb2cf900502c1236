/*
 * Switches a nested ResizableGrid layout between its normal arrangement and a maximized one. In
 * the maximized arrangement one view fills a host ContentControl and the other views sit in a
 * panel. For each host, a static map remembers which grid every view came from. The first maximize
 * strips all views, meaning children that are neither splitters nor grids, out of the grid tree
 * and into that map. Later maximizes only reshuffle views between the host and the panel.
 * RestoreView puts every view back into its recorded grid and drops the entry. UnregisterView
 * drops the entry without putting anything back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.Imaging3D
{
    public static class MaximizedViewHelper
    {
        /// <summary>
        /// The map is static and keyed by host. An entry lives until RestoreView or UnregisterView
        /// removes it, and it keeps its views referenced until then.
        /// </summary>
        private static readonly Dictionary<ContentControl, Dictionary<FrameworkElement, ResizableGrid>> _restoreInfo =
            new Dictionary<ContentControl, Dictionary<FrameworkElement, ResizableGrid>>();

        internal static void MaximizeView(FrameworkElement itemToMaximize, ContentControl maximizedPart,
            Panel minimizedParts, ResizableGrid originalGrid)
        {
            // The first call for a host creates an empty map, so Count is zero and the else branch
            // strips the layout.
            var restoreInfo = LookupRestoreInfo(maximizedPart);
            if (restoreInfo.Count > 0)
            {
                // special case: restore information present -> views were maximized before
                maximizedPart.Content = null;
                // The host and panel are emptied first because a WPF element can have only one
                // parent, and re-adding a view that is still attached would throw.
                minimizedParts.Children.Clear();

                // Every recorded view except the target goes to the panel, in the map's
                // enumeration order.
                foreach (var part in restoreInfo.Keys.ToList().Where(item => item != itemToMaximize))
                {
                    minimizedParts.Children.Add(part);
                }

                maximizedPart.Content = itemToMaximize;
            }
            else
            {
                // This fills restoreInfo, which is the same instance stored in the static map, so
                // the loop below sees the views just removed.
                RemoveViewsFromDefaultLayout(originalGrid, restoreInfo);

                foreach (var kvp in restoreInfo)
                {
                    if (kvp.Key != itemToMaximize)
                    {
                        minimizedParts.Children.Add(kvp.Key);
                    }
                }

                maximizedPart.Content = itemToMaximize;
            }
        }

        internal static void RestoreView(ContentControl maximizedPart)
        {
            // The indexer throws KeyNotFoundException if MaximizeView was never called for this
            // host.
            var restoreInfo = _restoreInfo[maximizedPart];
            foreach (var kvp in restoreInfo)
            {
                kvp.Value.Children.Add(kvp.Key);
            }

            _restoreInfo.Remove(maximizedPart);
        }

        internal static void UnregisterView(ContentControl maximizedPart)
        {
            // remove restore information
            if (_restoreInfo.ContainsKey(maximizedPart))
            {
                _restoreInfo.Remove(maximizedPart);
            }
        }

        private static Dictionary<FrameworkElement, ResizableGrid> LookupRestoreInfo(ContentControl maximizedPart)
        {
            if (!_restoreInfo.ContainsKey(maximizedPart))
            {
                _restoreInfo.Add(maximizedPart, new Dictionary<FrameworkElement, ResizableGrid>());
            }

            return _restoreInfo[maximizedPart];
        }

        private static void RemoveViewsFromDefaultLayout(ResizableGrid grid,
            Dictionary<FrameworkElement, ResizableGrid> restoreInfo)
        {
            // Nested grids are handled depth-first before the views at this level are collected.
            grid.Children.OfType<ResizableGrid>().ForEach(e => { RemoveViewsFromDefaultLayout(e, restoreInfo); });

            // Removals are collected first because removing from Children while enumerating it
            // would break the enumeration.
            var itemsToRemove = new List<FrameworkElement>();
            foreach (var child in grid.Children.OfType<FrameworkElement>())
            {
                if (!(child is GridSplitter || child is ResizableGrid))
                {
                    itemsToRemove.Add(child);
                }
            }

            foreach (var item in itemsToRemove)
            {
                grid.Children.Remove(item);
                restoreInfo.Add(item, grid);
            }
        }
    }
}
