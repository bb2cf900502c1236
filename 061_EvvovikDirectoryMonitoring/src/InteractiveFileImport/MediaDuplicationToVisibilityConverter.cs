namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Evvovik.Business.Import.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;

    /// <summary>
    /// Defines the <see cref="MediaDuplicationToVisibilityConverter" />.
    /// </summary>
    [ValueConversion(typeof(MediaDuplicationType), typeof(Visibility))]
    public class MediaDuplicationToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The Convert.
        /// </summary>
        /// <param name="value">The value<see cref="object"/>.</param>
        /// <param name="targetType">The targetType<see cref="Type"/>.</param>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        /// <param name="culture">The culture<see cref="CultureInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a MediaDuplicationType, including null, collapses the indicator.
            if (value is MediaDuplicationType mediaDuplicationType)
            {
                switch (mediaDuplicationType)
                {
                    // Only these three values show the duplicate indicator. Any other enum value,
                    // including ones added later, is collapsed.
                    case MediaDuplicationType.IsDuplicationOfExistingMediaGuid:
                    case MediaDuplicationType.IsDuplicationOfExistingMediaHash:
                    case MediaDuplicationType.IsDuplicationOfAnotherImportMedia:
                    case MediaDuplicationType.Data:
                        return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// The ConvertBack.
        /// </summary>
        /// <param name="value">The value<see cref="object"/>.</param>
        /// <param name="targetType">The targetType<see cref="Type"/>.</param>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        /// <param name="culture">The culture<see cref="CultureInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException("Two way binding not supported.");
    }
}
