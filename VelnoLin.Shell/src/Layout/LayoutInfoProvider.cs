using System;
using System.Windows;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// The phase bar runs along the top edge of the main window's content: its position is the screen point of the
    /// content's top left corner, which changes when the window moves or is resized.
    /// </summary>
    public class LayoutInfoProvider : ILayoutInfoProvider
    {
        private Window _window;
        private Action _positionChanged;

        public event Action PositionChanged
        {
            add
            {
                _positionChanged += value;
                Attach();
            }
            remove
            {
                _positionChanged -= value;
            }
        }

        public Point GetPhasebarPosition()
        {
            var window = Application.Current?.MainWindow;
            if (window == null || !window.IsLoaded || !(window.Content is UIElement content))
            {
                return new Point();
            }

            return content.PointToScreen(new Point());
        }

        private void Attach()
        {
            var window = Application.Current?.MainWindow;
            if (window == null || ReferenceEquals(window, _window))
            {
                return;
            }

            if (_window != null)
            {
                _window.LocationChanged -= OnWindowChanged;
                _window.SizeChanged -= OnWindowChanged;
            }

            _window = window;
            _window.LocationChanged += OnWindowChanged;
            _window.SizeChanged += OnWindowChanged;
        }

        private void OnWindowChanged(object sender, EventArgs e) => _positionChanged?.Invoke();
    }
}
