using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    /// <summary>
    /// A toolbar's name, visibility and widgets. Widgets that are replaced are reset, so they let
    /// go of their context.
    /// </summary>
    public class ToolbarModel : NotifyPropertyChangedBase, IToolbarModel
    {
        private readonly object _sync = new object();
        private string _name;
        private bool _isVisible;
        private List<IWidgetModel> _widgets = new List<IWidgetModel>();

        public string Name
        {
            get => _name;
            set => CompareSetRaiseProperty(ref _name, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => CompareSetRaiseProperty(ref _isVisible, value);
        }

        public IEnumerable<IWidgetModel> Widgets
        {
            get
            {
                lock (_sync)
                {
                    // Returns a copy, so callers can enumerate it while SetWidgets swaps the list
                    // on another thread.
                    return _widgets.ToList();
                }
            }
        }

        public void SetWidgets(IEnumerable<IWidgetModel> widgets)
        {
            // A null argument counts as an empty list. Nulls and duplicates are removed, so each
            // widget is listed once and is reset at most once.
            var newWidgets = (widgets ?? Enumerable.Empty<IWidgetModel>()).Where(widget => widget != null).Distinct().ToList();
            List<IWidgetModel> dropped;
            lock (_sync)
            {
                dropped = _widgets.Except(newWidgets).ToList();
                _widgets = newWidgets;
            }

            // Only widgets missing from the new list are reset. This runs outside the lock, after
            // the swap, so Reset never runs while the lock is held.
            foreach (var widget in dropped)
            {
                widget.Reset();
            }

            RaisePropertyChanged(nameof(Widgets));
        }
    }
}
