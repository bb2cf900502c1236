/*
 * Carries the caption, owner window and startup location that the open dialog view reads when it
 * builds its hosting window.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace Evvovik.Sidexis.UIControls.OpenDialog
{
  public class OpenDialogEventArgs:EventArgs
  {
    public string Caption { get; set; }

    public Window Owner { get; set; }

    public WindowStartupLocation StartupLocation { get; set; }

  }
}
