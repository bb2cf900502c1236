/*
 * Loads a bitmap through ImageHelper for a bound Uri. HTTPS addresses are fetched with a
 * credential built from the asset configuration's user id and access token, and other schemes are
 * fetched with no credential. A null value, a value that is not a Uri (the failed cast is caught)
 * and any loading error all yield an unset value, so the binding falls back instead of throwing.
 */
using System;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Common;
using GaldedorAssetConfiguration = Evvovik.Sidexis.Business.Common.Contracts.Configuration.SidexisAssetConfiguration.SidexisAssetConfiguration;

namespace Evvovik.Exposure.Client.Converters
{
    [ValueConversion(typeof(Uri), typeof(BitmapImage))]
    public class UncachedImageSourceConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            try
            {
                var uri = (Uri) value;
                // Only the https scheme gets credentials. Http, file and other schemes go through
                // the same loader with a null credential.
                if (uri?.Scheme == Uri.UriSchemeHttps)
                {
                    var networkCredential =
                        new NetworkCredential(GaldedorAssetConfiguration.UserId, GaldedorAssetConfiguration.AccessToken);

                    return ImageHelper.LoadFromUri(uri, networkCredential);
                }

                return ImageHelper.LoadFromUri(uri, null);
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
