/*
 * Shows a UI element modally in a window placed exactly over the owner's content area and sized to
 * match it. Close lets a callback such as a selection handler end the dialog. Each instance shows
 * one window at most.
 */
using CustomBootstrapper.Controls;
using System;
using System.Windows;

namespace CustomBootstrapper.Tools
{
    public class ModalWindowHelper
    {
        private ModalDialogWindow _dialogWindow;
        public void Close() { _dialogWindow.Close(); }

        public void ShowModalWindow(UIElement dialog, Window window)
        {
            // The field is never reset, so a second call throws even after the first window has
            // closed.
            if (_dialogWindow != null)
            {
                throw new Exception("ModalWindowHelper: Cannot show a window twice.");
            }
            _dialogWindow = new ModalDialogWindow(dialog);
            var content = window?.Content as FrameworkElement;
            // When there is no FrameworkElement content, the window is created but never shown,
            // and the call returns at once.
            if (content == null)
            {
                return;
            }

            var zeroPoint = new Point(0, 0);
            var corner = content.PointToScreen(zeroPoint);

            _dialogWindow.Owner = window;
            _dialogWindow.Top = corner.Y;
            _dialogWindow.Left = corner.X;
            _dialogWindow.Width = content.ActualWidth;
            _dialogWindow.Height = content.ActualHeight;
            _dialogWindow.ShowDialog();
        }
    }
}
