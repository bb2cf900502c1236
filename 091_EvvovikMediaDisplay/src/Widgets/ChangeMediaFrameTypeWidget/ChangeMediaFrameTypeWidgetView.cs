/*
 * A button view that raises DockableViewIconButton.ClickedEvent when either the left or the right
 * mouse button is pressed, during the preview phase and after the base handling.
 */
using System.Windows;
using System.Windows.Input;
using VelnoLin.Shell.Docking;
using VelnoLin.Shell.Widgets.ButtonWidget;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
  public class ChangeMediaFrameTypeWidgetView : ButtonWidgetView
  {
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseLeftButtonDown(e);
      RaiseOpenedEvent();
    }

    /// <summary>
    /// A right press raises the same event as a left press, so both buttons open the same thing.
    /// </summary>
    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseRightButtonDown(e);
      RaiseOpenedEvent();
    }

    private void RaiseOpenedEvent()
    {
      RaiseEvent(new RoutedEventArgs(DockableViewIconButton.ClickedEvent));
    }
  }
}
