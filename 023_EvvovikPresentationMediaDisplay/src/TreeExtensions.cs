/*
 * Extends dependency objects with a lazy, depth-first walk over the WPF visual tree. An adapter
 * exposes one node's visual children and parent through a small tree interface, and Descendants
 * recurses through that adapter. The starting element itself is never yielded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Presentation.MediaDisplay
{
    public static class TreeExtensions
    {
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject item)
        {
            ILinqTree<DependencyObject> visualTree = new VisualTreeAdapter(item);

            // Each child comes before its own descendants. For a root with children A and B, where
            // A has child A1, the order is A, A1, B.
            foreach (var child in visualTree.Children())
            {
                yield return child;

                foreach (var desc in child.Descendants())
                    yield return desc;
            }
        }

        public class VisualTreeAdapter : ILinqTree<DependencyObject>
        {
            #region fields

            private DependencyObject _item;

            #endregion

            #region ctor

            public VisualTreeAdapter(DependencyObject item)
            {
                _item = item;
            }

            #endregion

            #region implementation of ILinqTree<DependencyObject>

            public IEnumerable<DependencyObject> Children()
            {
                // The child count is read again on every pass, so the loop always stops at the
                // current count.
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(_item); i++)
                    yield return VisualTreeHelper.GetChild(_item, i);
            }

            public DependencyObject Parent => VisualTreeHelper.GetParent(_item);

            #endregion
        }

        public interface ILinqTree<T>
        {
            IEnumerable<T> Children();
            T Parent { get; }
        }
    }
}
