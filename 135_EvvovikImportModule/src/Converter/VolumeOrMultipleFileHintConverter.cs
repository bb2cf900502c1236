/*
 * Builds the hint text for the volume or multiple files dialog from the capability flags, in the
 * same priority order as the header converter. The selected item count comes from the view model
 * behind the ContentPresenter passed as the converter parameter and is placed into the resource
 * format string.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.ImportModule.HelperTypes;

namespace Evvovik.ImportModule.Converter;

public class VolumeOrMultipleFileHintConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The bound value must be a capability and the parameter a ContentPresenter; otherwise
        // null is returned.
        if (value is VolumeOrMultipleFileCapability capabilities && parameter is ContentPresenter presenter)
        {
            // The cast gives null when the DataContext is another type; the count then reaches
            // string.Format as null and is formatted as empty text.
            VolumeOrMultipleFileSelectionViewModel volumeOrMultipleFileSelectionViewModel = presenter.DataContext as VolumeOrMultipleFileSelectionViewModel;
            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.VolumeOrMultipleFiles))
            {
                // The combined case shows a fixed hint without the count.
                return Resources.Properties.Resources.VolumeManyFilesHint;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.MultipleFiles))
            {
                return string.Format(Resources.Properties.Resources.ImportSelectionAsMultipleFilesHint, volumeOrMultipleFileSelectionViewModel?.SelectedItemsCount);
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.Volume))
            {
                return string.Format(Resources.Properties.Resources.ImportSelectionAsVolumeHint, volumeOrMultipleFileSelectionViewModel?.SelectedItemsCount);
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.AbortOnly))
            {
                return string.Format(Resources.Properties.Resources.ImportSelectionAbortHint, volumeOrMultipleFileSelectionViewModel?.SelectedItemsCount);
            }

            // Values with none of the three bits, such as 0, give the enum's own text.
            return value.ToString();
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    #endregion
}
