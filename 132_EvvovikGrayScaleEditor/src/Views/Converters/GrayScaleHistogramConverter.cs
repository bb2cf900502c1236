using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Evvovik.Sidexis.Presentation.Common.Histogram;

namespace Evvovik.GrayScaleEditor.Views.Converters
{
    /// <summary>
    /// Converter which is able to translate a histogram data collection into a renderable
    /// collection of points, which can be directly used in a <c>PolyLine</c>.
    /// </summary>
    public class GrayScaleHistogramConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var returnCollection = new PointCollection();

            // Only an ObservableCollection of HistogramEntry is recognised; null or any other type
            // yields an empty collection, not null, so a bound polyline simply draws nothing.
            var histogramData = value as ObservableCollection<HistogramEntry>;
            if (histogramData != null)
                if (histogramData.Count > 0)
                    foreach (var entry in histogramData)
                        returnCollection.Add(new Point(entry.BinPosition, entry.BinCount));

            // Each entry maps bin position to X and bin count to Y in entry order, unscaled; e.g.
            // an entry at bin 12 with count 340 becomes point (12, 340).
            return returnCollection;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched, so the conversion is one-way.
            return Binding.DoNothing;
        }
    }
}
