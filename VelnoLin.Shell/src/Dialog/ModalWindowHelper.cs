using System;
using System.Linq;
using System.Windows;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// Shows one element as a modal window over the active window of the application. One helper
    /// shows one dialog; Close closes it.
    /// </summary>
    public class ModalWindowHelper
    {
        private Window _window;

        public bool IsOpen => _window != null && _window.IsVisible;

        /// <summary>
        /// Shows the dialog and returns when it is closed.
        /// </summary>
        /// <param name="dialog">The content of the window.</param>
        /// <param name="showInTaskbar">Whether the window gets its own task bar entry.</param>
        public void ShowModalWindow(UIElement dialog, bool showInTaskbar)
        {
            if (_window != null)
            {
                throw new InvalidOperationException("ModalWindowHelper: Cannot show a window twice.");
            }

            _window = new Window
            {
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = showInTaskbar,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = GetOwner()
            };

            _window.ShowDialog();
        }

        public void Close()
        {
            _window?.Close();
        }

        internal static Window GetOwner()
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            return application.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? application.MainWindow;
        }
    }
}
