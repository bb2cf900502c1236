/*
 * Defines a WPF button whose left mouse-up keeps bubbling to parent elements after clicking.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class SplitButtonItem : Button
    {
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Set after the base click handling, so ancestor handlers still receive this mouse-up.
            e.Handled = false;
        }
    }
}
