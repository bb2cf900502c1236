/*
 * Declares how a view is registered as a floating window, which returns its controller, or how an
 * icon is registered for the tray with a callback.
 */
using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Shell
{
    public interface IViewService
    {
        IFloatingWindowController RegisterFloatingWindow(FrameworkElement view, String title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration = null);
        void RegisterTrayIcon(FrameworkElement icon, Action callback);
    }
}
