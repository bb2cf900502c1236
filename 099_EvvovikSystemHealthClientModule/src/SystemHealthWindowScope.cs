/*
 * Keeps at most one health window per scope. ShowWindow activates the current window, or creates
 * one from the injected factory and shows it. The Closed handler clears the reference so the next
 * call builds a fresh window. Both paths lock on the instance.
 */
using System;
using Evvovik.SystemHealth.ClientModule.Views;

namespace Evvovik.SystemHealth.ClientModule;

public class SystemHealthWindowScope
{
    private Func<SystemHealthView> _createWindow;
    private SystemHealthView _currentWindow;

    public SystemHealthWindowScope(Func<SystemHealthView> createWindow)
    {
        _createWindow = createWindow;
    }

    public void ShowWindow()
    {
        lock (this)
        {
            if (_currentWindow != null)
            {
                _currentWindow.Activate();
            }
            else
            {
                _currentWindow = _createWindow();

                _currentWindow.Closed += CurrentWindowOnClosed;
                _currentWindow.Show();
            }
        }
    }

    private void CurrentWindowOnClosed(object sender, EventArgs eventArgs)
    {
        lock (this)
        {
            _currentWindow.Closed -= CurrentWindowOnClosed;
            _currentWindow = null;
        }
    }
}
