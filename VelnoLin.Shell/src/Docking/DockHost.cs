using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Layout;

namespace VelnoLin.Shell.Docking
{
    /// <summary>
    /// Hosts dockable views. Each hosted view knows its host through the ViewOwner attached
    /// property, so a view can ask its dock to draw attention to it.
    /// </summary>
    public class DockHost : ItemsControl
    {
        public static readonly DependencyProperty ViewOwnerProperty = DependencyProperty.RegisterAttached(
            "ViewOwner", typeof(DockHost), typeof(DockHost), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Raised with the view whose dock is to be highlighted.
        /// </summary>
        public event Action<DockAbleView> DockHighlightRequested;

        /// <summary>
        /// The host of the view, or null while it is not docked.
        /// </summary>
        public static DockHost GetViewOwner(DependencyObject view)
        {
            return (DockHost)view?.GetValue(ViewOwnerProperty);
        }

        public static void SetViewOwner(DependencyObject view, DockHost owner)
        {
            view.SetValue(ViewOwnerProperty, owner);
        }

        /// <summary>
        /// Adds the view to this host and makes the host its owner.
        /// </summary>
        public void Dock(DockAbleView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (!Items.Contains(view))
            {
                Items.Add(view);
            }

            SetViewOwner(view, this);
        }

        public void Undock(DockAbleView view)
        {
            if (view == null)
            {
                return;
            }

            Items.Remove(view);
            view.ClearValue(ViewOwnerProperty);
        }

        /// <summary>
        /// Draws attention to the dock of the view, e.g. after new content arrived in it.
        /// </summary>
        public void HighlightDock(DockAbleView view)
        {
            if (view != null && ReferenceEquals(GetViewOwner(view), this))
            {
                DockHighlightRequested?.Invoke(view);
            }
        }
    }
}
