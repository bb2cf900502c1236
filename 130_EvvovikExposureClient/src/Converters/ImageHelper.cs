using System;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;

namespace Evvovik.Exposure.Client.Converters
{
    /// <summary>
    /// Loads images for the converters afresh on each call (no WPF image cache), fully into
    /// memory and frozen; a web address is read with the given credentials.
    /// </summary>
    internal static class ImageHelper
    {
        public static BitmapImage LoadFromUri(Uri uri, NetworkCredential credential)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole image during EndInit, so the stream or file is not needed
            // afterwards. Together with Freeze, this lets the image be used from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

            // Only http and https go through WebRequest, where the credentials apply. Other
            // schemes, such as file, are left to WPF and ignore the credentials.
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                var request = WebRequest.Create(uri);
                request.Credentials = credential;
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                var buffer = new MemoryStream();
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    stream.CopyTo(buffer);
                }

                // Rewind after copying; otherwise the decoder would start at the end of the buffer
                // and find no data.
                buffer.Position = 0;
                image.StreamSource = buffer;
            }
            else
            {
                image.UriSource = uri;
            }

            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
