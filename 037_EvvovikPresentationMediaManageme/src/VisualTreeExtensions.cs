using System.Windows;
using VelnoLin.Fundamentals.UI.Controls.Common;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Extension form of <see cref="VisualTreeTools.TryFindParent{T}(DependencyObject, DependencyObject)"/>
    /// for the views of this module.
    /// </summary>
    internal static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type <typeparamref name="T"/>, searching no further than
        /// <paramref name="stopAt"/>; null when there is none (or <paramref name="child"/> is null).
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child, DependencyObject stopAt) where T : DependencyObject
        {
            return child == null ? null : VisualTreeTools.TryFindParent<T>(child, stopAt);
        }
    }
}
