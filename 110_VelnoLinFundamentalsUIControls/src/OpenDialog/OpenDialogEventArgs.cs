/*
 * Carries the settings a dialog window is opened with: a caption, an owner window and a startup
 * location, each held in a plain field without checks.
 */
using System;
using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog;

public class OpenDialogEventArgs : EventArgs
{
    string _caption;
    Window _owner;
    WindowStartupLocation _windowStartupLocation;

    public OpenDialogEventArgs()
    {

    }

    public string Caption
    {
        get => _caption;
        set => _caption = value;
    }

    public Window Owner
    {
        get => _owner;
        set => _owner = value;
    }

    public WindowStartupLocation StartupLocation
    {
        get => _windowStartupLocation;
        set => _windowStartupLocation = value;
    }
}
