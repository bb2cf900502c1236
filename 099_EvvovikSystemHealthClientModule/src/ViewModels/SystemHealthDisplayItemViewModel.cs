/*
 * Holds one row of system-health display data (category, description, info text and a coloured
 * indicator) for WPF data binding. Info, indicator visibility and indicator brush raise
 * PropertyChanged only when set to a different value. Category and Description are plain
 * auto-properties that never notify, so changing them after binding does not refresh the view.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

// ReSharper disable once CheckNamespace

namespace Evvovik.SystemHealth.ClientModule.ViewModels;

public class SystemHealthDisplayItemViewModel : INotifyPropertyChanged
{
    private string _info;

    private Visibility _systemHealthIndicatorVisibility;
    private Brush _systemHealthIndicatorBrush;

    /// <summary>
    /// Assigns through the property setters, so the equality checks and notifications run here too.
    /// </summary>
    public SystemHealthDisplayItemViewModel(string category, string description, string info,
        Visibility systemHealthIndicatorVisibility, Brush systemHealthIndicatorBrush)
    {
        Category = category;
        Description = description;
        Info = info;
        SystemHealthIndicatorVisibility = systemHealthIndicatorVisibility;
        SystemHealthIndicatorBrush = systemHealthIndicatorBrush;
    }

    public string Category { get; set; }

    public string Description { get; set; }

    public string Info
    {
        get => _info;
        set
        {
            // String equality compares text, so assigning the same info text again raises no
            // notification.
            if (_info == value)
            {
                return;
            }

            _info = value;
            RaisePropertyChanged(nameof(Info));
        }
    }

    public Visibility SystemHealthIndicatorVisibility
    {
        get => _systemHealthIndicatorVisibility;
        set
        {
            if (_systemHealthIndicatorVisibility == value)
            {
                return;
            }

            _systemHealthIndicatorVisibility = value;
            RaisePropertyChanged(nameof(SystemHealthIndicatorVisibility));
        }
    }

    public Brush SystemHealthIndicatorBrush
    {
        get => _systemHealthIndicatorBrush;
        set
        {
            // This comparison is the operator Brush provides, so only a value it treats as
            // different raises a notification.
            if (_systemHealthIndicatorBrush == value)
            {
                return;
            }

            _systemHealthIndicatorBrush = value;
            RaisePropertyChanged(nameof(SystemHealthIndicatorBrush));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propName)
    {
        // Copying to a local means a handler removed between the null check and the call cannot
        // cause a null invocation.
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propName));
    }
}
