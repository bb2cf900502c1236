/*
 * Joins the localized names of a list of media classifications into one display string, separated
 * by a comma and space; converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement.Converter
{
    [ValueConversion(typeof(IList<MediaClassificationToDisplay>), typeof(string))]
    public class McToDisplayListToCommaSeparatedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var inputList = value as IList<MediaClassificationToDisplay>;

            // A null value, or any value that is not such a list, shows as an empty string, as
            // does an empty list.
            if (inputList == null)
            {
                return string.Empty;
            }
            
            var name = string.Empty;
            foreach (var mediaClassificationToDisplay in inputList)
            {
                name += mediaClassificationToDisplay.LocalizedName;
                // The separator goes after every item except the last, so names A and B give "A,
                // B" with no trailing comma.
                if (mediaClassificationToDisplay != inputList.LastOrDefault())
                {
                    name += ", ";
                }
            }
            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
