/*
 * Maps an item's ImportItemIssues flags to a Visibility, with the converter parameter naming the
 * single issue the bound element stands for. Each parameter value has its own branch. Within a
 * branch, some flags hide the element when a flag that outranks it is also set, giving the order
 * invalid format, different patient, duplicate, third-party volume. A null value or an unhandled
 * parameter yields Collapsed. ConvertBack is unsupported, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Evvovik.ImportModule.StateMachine;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace Evvovik.ImportModule.Converter
{
    /// <summary>
    /// Wpf Value converter to indicate issues with Duplicate or Format
    /// </summary>
    [ValueConversion(typeof(ImportItemIssues), typeof(Visibility))]
    public class IssueStateToVisibilityConverter : IValueConverter
    {
        #region IValueConverter implmentation

        /// <inheritdoc />
        public object Convert([CanBeNull] object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            // Both casts unbox, so the value and parameter must be ImportItemIssues; a string
            // parameter from XAML or a null parameter makes the cast throw.
            var issue = (ImportItemIssues) value;

            var issueToFilter = (ImportItemIssues)parameter;

            // The third-party indicator ranks lowest. For example, IsThirdPartyVolume with
            // IsDuplicate returns Collapsed, so only the duplicate element shows.
            if (issueToFilter == ImportItemIssues.IsThirdPartyVolume)
            {
                if (issue.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.HasDifferentOriginalPatient))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.IsDuplicate))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.IsThirdPartyVolume))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // The STL hint yields only to a duplicate, so it can show next to the format or
            // patient indicator.
            if (issueToFilter == ImportItemIssues.IsSTLImportAdjustmentNecessary)
            {
                if (issue.HasFlag(ImportItemIssues.IsDuplicate))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.IsSTLImportAdjustmentNecessary))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // Invalid format ranks highest and shows whenever its flag is set, whatever else is
            // set.
            if (issueToFilter == ImportItemIssues.InvalidFileFormat)
            {
                if (issue.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            if (issueToFilter == ImportItemIssues.HasDifferentOriginalPatient)
            {
                if (issue.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.HasDifferentOriginalPatient))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // Duplicate hides behind both format and patient issues.
            if (issueToFilter == ImportItemIssues.IsDuplicate)
            {
                if (issue.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.HasDifferentOriginalPatient))
                {
                    return Visibility.Collapsed;
                }

                if (issue.HasFlag(ImportItemIssues.IsDuplicate))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // These checks use exact equality, not HasFlag, so any added flag hides the element. A
            // value of exactly ShowDuplicateHint also counts here.
            if (issueToFilter == ImportItemIssues.NoIssue)
            {
                if (issue == ImportItemIssues.NoIssue)
                {
                    return Visibility.Visible;
                }

                if (issue == ImportItemIssues.ShowDuplicateHint)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // Any other parameter value hides the element.
            return Visibility.Collapsed;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visibility cannot be turned back into issue flags.
            throw new NotSupportedException();
        }

        #endregion
    }
}
