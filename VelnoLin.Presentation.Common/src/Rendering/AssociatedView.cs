using System;
using System.Windows;

namespace VelnoLin.Presentation.Common.Rendering
{
    /// <summary>
    /// Mixin value that tells renderers which view shows a workspace model (renderers of 3D
    /// elements and overlays need the view). Views set it on their model whenever the model
    /// changes. The view is held weakly, so the model does not keep a closed view alive.
    /// </summary>
    public sealed class AssociatedView
    {
        private readonly WeakReference<FrameworkElement> _view;

        public AssociatedView(FrameworkElement view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            _view = new WeakReference<FrameworkElement>(view);
        }

        /// <summary>The view, or null once it was collected.</summary>
        public FrameworkElement View
        {
            get { return _view.TryGetTarget(out var view) ? view : null; }
        }
    }
}
