/*
 * Picks the question text for the volume or multiple files dialog from the capability flags,
 * checking the combined Volume and MultipleFiles case first, then MultipleFiles, Volume and abort
 * only in turn; the first match wins.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Evvovik.ImportModule.HelperTypes;

namespace Evvovik.ImportModule.Converter;

public class VolumeOrMultipleFileQuestionConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is VolumeOrMultipleFileCapability || parameter is VolumeOrMultipleFileCapability)
        {
            VolumeOrMultipleFileCapability capabilities = (VolumeOrMultipleFileCapability) value;
            // A value of 0b111 also stops here, since HasFlag only needs the Volume and
            // MultipleFiles bits to be set.
            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.VolumeOrMultipleFiles))
            {
                return Resources.Properties.Resources.VolumeOrSingleExposureQuestion;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.MultipleFiles))
            {
                return Resources.Properties.Resources.ImportSelectionAsMultipleFilesQuestion;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.Volume))
            {
                return Resources.Properties.Resources.ImportSelectionAsVolumeQuestion;
            }

            if (capabilities.HasFlag(VolumeOrMultipleFileCapability.AbortOnly))
            {
                return Resources.Properties.Resources.ImportSelectionAbortQuestion;
            }

            // Values with none of the three bits, such as 0, give the enum's own text.
            return value.ToString();
        }

        // When neither the value nor the parameter is a capability, no text is returned.
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    #endregion
}
