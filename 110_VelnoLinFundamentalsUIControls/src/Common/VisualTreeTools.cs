using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VelnoLin.Fundamentals.UI.Controls.Common
{
    /// <summary>
    /// Searches up and down the element tree. The parent searches start at the element's parent,
    /// so an element never finds itself.
    /// </summary>
    public static class VisualTreeTools
    {
        /// <summary>
        /// Returns the nearest visual ancestor of type <typeparamref name="T"/>, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            return TryFindParent<T>(child, null);
        }

        /// <summary>
        /// Returns the nearest visual ancestor of type <typeparamref name="T"/>. The search ends at
        /// <paramref name="stopAt"/>: that element is still checked, nothing above it is; starting
        /// at <paramref name="stopAt"/> finds nothing. Null when no ancestor matches.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child, DependencyObject stopAt = null) where T : DependencyObject
        {
            return FindAncestor<T>(child, stopAt, false);
        }

        /// <summary>
        /// Like <see cref="TryFindParent{T}"/>, but follows the logical parent where an element has
        /// one and the visual parent otherwise (for example inside templates).
        /// </summary>
        public static T TryFindLogicalParent<T>(DependencyObject child, DependencyObject stopAt = null) where T : DependencyObject
        {
            return FindAncestor<T>(child, stopAt, true);
        }

        /// <summary>
        /// Returns the first visual descendant of type <typeparamref name="T"/> in depth-first
        /// order, or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            foreach (var child in FindChildren<T>(parent))
            {
                return child;
            }

            return null;
        }

        /// <summary>
        /// Returns every visual descendant of type <typeparamref name="T"/> in depth-first order.
        /// A matching element's own descendants are searched too.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is Visual || parent is Visual3D))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in FindChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        private static T FindAncestor<T>(DependencyObject child, DependencyObject stopAt, bool preferLogical) where T : DependencyObject
        {
            if (child == null || (stopAt != null && ReferenceEquals(child, stopAt)))
            {
                return null;
            }

            DependencyObject current = GetParent(child, preferLogical);
            while (current != null)
            {
                if (current is T match)
                {
                    return match;
                }

                if (stopAt != null && ReferenceEquals(current, stopAt))
                {
                    return null;
                }

                current = GetParent(current, preferLogical);
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject element, bool preferLogical)
        {
            // Content elements (such as a Run) are not visuals; only their content parent is known.
            if (element is ContentElement contentElement)
            {
                DependencyObject contentParent = ContentOperations.GetParent(contentElement);
                if (contentParent != null)
                {
                    return contentParent;
                }

                return (contentElement as FrameworkContentElement)?.Parent;
            }

            if (preferLogical)
            {
                DependencyObject logicalParent = LogicalTreeHelper.GetParent(element);
                if (logicalParent != null)
                {
                    return logicalParent;
                }
            }

            if (element is Visual || element is Visual3D)
            {
                DependencyObject visualParent = VisualTreeHelper.GetParent(element);
                if (visualParent != null)
                {
                    return visualParent;
                }
            }

            // An element that is not (yet) in a visual tree may still have a logical parent.
            return preferLogical ? null : LogicalTreeHelper.GetParent(element);
        }
    }
}
