/*
 * Turns a capability flag set into the header text of the volume or multiple files dialog, testing
 * from the widest combination down to abort only, so the first matching branch wins.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Evvovik.ImportModule.HelperTypes;

namespace Evvovik.ImportModule.Converter;

public class VolumeOrMultipleFileHeaderConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is VolumeOrMultipleFileCapability capabilities)
        {
            // HasFlag needs both bits here: 0b110 stops at this branch, while 0b010 falls through
            // to the Volume branch.
            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.VolumeOrMultipleFiles))
            {
                return Resources.Properties.Resources.VolumeOrSingleExposureHeader;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.MultipleFiles))
            {
                return Resources.Properties.Resources.ImportSelectionAsMultipleFilesHeader;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.Volume))
            {
                return Resources.Properties.Resources.ImportSelectionAsVolumeHeader;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.AbortOnly))
            {
                return Resources.Properties.Resources.ImportSelectionAbortHeader;
            }

            // Reached for values with none of the three bits, such as 0, and gives the enum's own
            // text.
            return value.ToString();
        }

        // A value that is not a capability, including null, yields no text.
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    #endregion
}
