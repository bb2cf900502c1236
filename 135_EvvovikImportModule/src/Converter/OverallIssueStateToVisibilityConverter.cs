/*
 * WPF binding converter that shows an element only when the bound issue state is exactly NoIssue
 * and collapses it for every other state; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.ImportModule.StateMachine;

namespace Evvovik.ImportModule.Converter;

[ValueConversion(typeof(ImportItemIssues), typeof(Visibility))]
public class OverallIssueStateToVisibilityConverter : IValueConverter
{
    #region Methods

    public object Convert([CanBeNull] object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The unboxing cast is unchecked, so a null or differently typed value throws.
        return (ImportItemIssues) value == ImportItemIssues.NoIssue ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    #endregion
}
