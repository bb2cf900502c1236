/*
 * Marks a WPF drag event handled unless Move is its only allowed effect, so Copy|Move drags are
 * marked handled; null args are ignored.
 */
using System.Windows;

namespace Evvovik.Api.AppServicesTools.Webview
{
    public static class BrowserEventHandler
    {
        public static void PreventFileDropButAllowViewboxImageSwap(object sender, DragEventArgs dragEventArgs)
        {
            if (dragEventArgs != null)
            {
                dragEventArgs.Handled = dragEventArgs.AllowedEffects != DragDropEffects.Move;
            }
        }
    }
}
