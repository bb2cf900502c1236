using System.Windows;
using System.Windows.Media;

namespace VelnoLin.Presentation.Common
{
    /// <summary>Walks the visual (and, where there is none, the logical) tree of WPF elements.</summary>
    public static class VisualTreeExtensions
    {
        /// <summary>The nearest ancestor of <paramref name="child"/> that is a <typeparamref name="T"/>; null when there is none.</summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var current = child == null ? null : ParentOf(child);
            while (current != null)
            {
                if (current is T parent)
                    return parent;

                current = ParentOf(current);
            }

            return null;
        }

        private static DependencyObject ParentOf(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                var visualParent = VisualTreeHelper.GetParent(element);
                if (visualParent != null)
                    return visualParent;
            }

            return LogicalTreeHelper.GetParent(element);
        }
    }
}
