/*
 * Converts between a set of anatomic regions and a localized comma-separated string for WPF
 * multi-bindings, going through ClassicRegionCollection in both directions. The converter
 * parameter must be a boxed bool, which is passed on as the flag to each conversion.
 */
using VelnoLin.Business.Model;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.Exposure.Common.Viewsets.Converters
{
    /// <summary>
    /// Converts an instance of type <see cref="ClassicRegionCollection"/> to localized string and vis-versa
    /// </summary>
    public class AnatomicRegionsToStringConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is read, and it must be an IEnumerable<IAnatomicRegion>
            // or the cast throws.
            return ((IEnumerable<IAnatomicRegion>)values[0]).ToClassicRegionCollection().ToLocalizedCsv((bool)parameter);
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            IReadOnlyCollection<IAnatomicRegion> result = ClassicRegionCollection.SafeDeserialize((string)value).ToAnatomicRegions((bool)parameter);

            // The first output gets the regions and the second gets their count.
            return new object[] { result, result.Count };
        }
    }
}
