/*
 * Lets the attached element's context menu show only on a left-button press: each mouse press sets
 * the menu visible or collapsed, and right-button releases are marked handled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
  public class DisableRightButtonOfContextMenuBehavior : Behavior<FrameworkElement>
  {
    #region Methods

    protected override void OnAttached()
    {
      AssociatedObject.PreviewMouseDown += SetVisibilityOfContextMenuOnPreviewMouseDown;
      AssociatedObject.MouseRightButtonUp += PreventSettingIsOpenOnContextMenuOnMouseRightButtonDown;
    }

    /// <summary>
    /// Removes both handlers subscribed in OnAttached.
    /// </summary>
    protected override void OnDetaching()
    {
      AssociatedObject.PreviewMouseDown -= SetVisibilityOfContextMenuOnPreviewMouseDown;
      AssociatedObject.MouseRightButtonUp -= PreventSettingIsOpenOnContextMenuOnMouseRightButtonDown;
    }

    private static void PreventSettingIsOpenOnContextMenuOnMouseRightButtonDown(Object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;
    }

    private void SetVisibilityOfContextMenuOnPreviewMouseDown(Object sender, MouseButtonEventArgs e)
    {
      if (AssociatedObject.ContextMenu == null)
      {
        return;
      }

      // The check reads the current left-button state rather than the pressed button, so a right
      // press while the left button is held still leaves the menu visible.
      AssociatedObject.ContextMenu.Visibility = e.LeftButton == MouseButtonState.Pressed ? Visibility.Visible : Visibility.Collapsed;
    }

    #endregion
  }
}
