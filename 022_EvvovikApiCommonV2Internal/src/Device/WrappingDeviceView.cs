using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    /// <summary>
    /// Hosts a device add-on's acquisition view. When the host hides this view the add-on is told
    /// to hide its acquisition view, and when it becomes visible again to unhide it.
    /// </summary>
    internal class WrappingDeviceView : ContentControl
    {
        private readonly Action _onHidden;
        private readonly Action _onShown;

        public WrappingDeviceView(Action onHidden, Action onShown)
        {
            _onHidden = onHidden ?? throw new ArgumentNullException(nameof(onHidden));
            _onShown = onShown ?? throw new ArgumentNullException(nameof(onShown));
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public void SetContent(UIElement content)
        {
            Content = content;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _onShown();
            }
            else
            {
                _onHidden();
            }
        }
    }
}
