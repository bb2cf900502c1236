using System;
using System.ComponentModel;
using System.Windows.Controls;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Base of the views the shell shows in its dock: a user control with a title, a preview and
    /// a configuration (docked or floating, size) that starts from <see cref="GetDefaultViewConfig"/>.
    /// </summary>
    public abstract class DockAbleView : UserControl, IDockAbleViewCharacteristics, INotifyPropertyChanged
    {
        private DockableViewConfiguration _viewConfiguration;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Whether the view stays shown in fullscreen mode; not by default.
        /// </summary>
        public virtual bool RemainVisibleInFullscreenMode => false;

        public abstract string ViewTitle { get; }

        /// <summary>
        /// The preview image of the view; none by default.
        /// </summary>
        public virtual Uri PreviewUri => null;

        /// <summary>
        /// The dock shows a vertical scroll bar when needed unless a view turns it off.
        /// </summary>
        public virtual ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Auto;

        public DockableViewConfiguration ViewConfiguration => _viewConfiguration ?? (_viewConfiguration = GetDefaultViewConfig());

        /// <summary>
        /// Where the dock host keeps the configuration of this view.
        /// </summary>
        public IOwsCategorizedConfiguration Configuration => CategorizedConfiguration;

        protected abstract IOwsCategorizedConfiguration CategorizedConfiguration { get; }

        /// <summary>
        /// A docked, dockable and floatable view, resizable as a panel and as a window.
        /// </summary>
        protected virtual DockableViewConfiguration GetDefaultViewConfig()
        {
            return new DockableViewConfiguration
            {
                CurrentState = DockAbleViewState.Docked,
                IsDockAble = true,
                IsFloatAble = true,
                IsActive = true,
                IsPanelResizeAble = true,
                IsWindowResizeAble = true,
                CurrentHeight = double.NaN,
                CurrentWidth = double.NaN,
                FloatingWindowLeft = double.NaN,
                FloatingWindowTop = double.NaN,
                FloatingWindowHeigth = double.NaN,
                FloatingWindowWidth = double.NaN,
                FloatingMinHeight = 0,
                FloatingMinWidth = 0,
                FloatingMaxHeight = double.PositiveInfinity,
                FloatingMaxWidth = double.PositiveInfinity
            };
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
