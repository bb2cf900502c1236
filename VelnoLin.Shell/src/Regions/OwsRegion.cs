using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Regions;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// A named place in the shell that holds views; one of them is the active view. The region adapters show a region's
    /// views in the control the region was made for.
    /// </summary>
    public class OwsRegion : IRegion
    {
        private object _activeView;

        public OwsRegion(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// The views of the region, in the order they were added.
        /// </summary>
        public ObservableCollection<object> Views { get; } = new ObservableCollection<object>();

        /// <summary>
        /// The view shown by controls that show one view at a time; null when the region has none.
        /// </summary>
        public object ActiveView => _activeView;

        /// <summary>
        /// Raised when <see cref="ActiveView"/> changed.
        /// </summary>
        public event EventHandler ActiveViewChanged;

        /// <summary>
        /// Adds <paramref name="view"/> (once); the first view becomes the active one.
        /// </summary>
        public void Add(object view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (!Views.Contains(view))
            {
                Views.Add(view);
            }

            if (_activeView == null)
            {
                Activate(view);
            }
        }

        /// <summary>
        /// Removes <paramref name="view"/>; when it was active, the first remaining view becomes active.
        /// </summary>
        public void Remove(object view)
        {
            if (!Views.Remove(view) || !Equals(_activeView, view))
            {
                return;
            }

            SetActiveView(Views.Count > 0 ? Views[0] : null);
        }

        /// <summary>
        /// Makes <paramref name="view"/>, a view of the region, the active one.
        /// </summary>
        public void Activate(object view)
        {
            if (!Views.Contains(view))
            {
                throw new InvalidOperationException($"The view is not in the region '{Name}'.");
            }

            SetActiveView(view);
        }

        private void SetActiveView(object view)
        {
            if (Equals(_activeView, view))
            {
                return;
            }

            _activeView = view;
            ActiveViewChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
