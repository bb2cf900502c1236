using System.Windows;
using VelnoLin.Shell.Layout;

namespace VelnoLin.Shell.Indication
{
    /// <summary>
    /// A dockable indicator (tray item) that can open a view with a header, e.g. a notification or
    /// a floating window.
    /// </summary>
    public abstract class IndicatorControl : DockAbleView
    {
        private bool _isOpen;
        private FrameworkElement _openedView;
        private object _openViewHeaderContent;
        private IndicationMode _indicationMode;
        private string _id;

        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        public IndicationMode IndicationMode
        {
            get => _indicationMode;
            set
            {
                _indicationMode = value;
                NotifyPropertyChanged(nameof(IndicationMode));
            }
        }

        /// <summary>
        /// The view shown while the indicator is open.
        /// </summary>
        public FrameworkElement OpenedView
        {
            get => _openedView;
            set
            {
                _openedView = value;
                NotifyPropertyChanged(nameof(OpenedView));
            }
        }

        public object OpenViewHeaderContent
        {
            get => _openViewHeaderContent;
            set
            {
                _openViewHeaderContent = value;
                NotifyPropertyChanged(nameof(OpenViewHeaderContent));
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                if (_isOpen == value)
                {
                    return;
                }

                _isOpen = value;
                NotifyPropertyChanged(nameof(IsOpen));
            }
        }
    }
}
