/*
 * Tracks one running test for display: until Finished is called, the wait spinner shows and the
 * result and rating are hidden. Finished records the flag and the PerformanceInfo, then raises
 * notifications for every derived property so bindings re-read them. Result and RatingColor are
 * recomputed from the stored performance on each read.
 */
using System.Windows;
using VelnoLin.Presentation.Common;
using Evvovik.SystemHealth.ClientModule.Converter;
using Evvovik.SystemHealth.Contracts;

// ReSharper disable once CheckNamespace

namespace Evvovik.SystemHealth.ClientModule.ViewModels;

public sealed class TestResultViewModel : NotifyPropertyChangedBase
{
    private bool _isFinished;
    private PerformanceInfo _performance;

    public TestResultViewModel(string description)
    {
        Description = description;
        RaisePropertyChanged(nameof(Description));
    }

    public string Description { get; set; }

    /// <summary>
    /// Precedence: no performance gives "Error"; a non-empty Error gives that text; otherwise
    /// TimeNeeded formatted to two decimals (12.3456 ms gives "12.35 ms"), or empty when it has no
    /// value.
    /// </summary>
    public string Result
    {
        get
        {
            if (_performance != null)
            {
                if (string.IsNullOrEmpty(_performance.Error))
                {
                    if (_performance.TimeNeeded.HasValue)
                    {
                        return $"{_performance.TimeNeeded.Value.TotalMilliseconds:0.00} ms";
                    }

                    return string.Empty;
                }

                return _performance.Error;
            }

            return "Error";
        }
    }

    public Visibility RatingVisibility
    {
        get
        {
            // Hidden, not Collapsed, keeps the element's layout space while the test runs.
            if (!_isFinished)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }
    }

    public Visibility ResultVisibility
    {
        get
        {
            if (!_isFinished)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }
    }

    public Visibility WaitspinnerVisibility
    {
        get
        {
            if (!_isFinished)
            {
                return Visibility.Visible;
            }

            return Visibility.Hidden;
        }
    }

    public System.Windows.Media.Brush RatingColor
    {
        get
        {
            var result = _performance?.ResultState;
            // Falls back to red when no performance is stored, its state is null, or the converter
            // yields no brush.
            return (result == null ? null : EnumSystemHealthStateToBrushConverter.ToBrush(result.Value)) ?? System.Windows.Media.Brushes.Red;
        }
    }

    public void Finished(PerformanceInfo performance)
    {
        // A null performance is accepted; it then reads as "Error" with a red rating.
        _isFinished = true;
        _performance = performance;
        RaisePropertyChanged(nameof(Result));
        RaisePropertyChanged(nameof(RatingColor));
        RaisePropertyChanged(nameof(RatingVisibility));
        RaisePropertyChanged(nameof(ResultVisibility));
        RaisePropertyChanged(nameof(WaitspinnerVisibility));
    }
}
