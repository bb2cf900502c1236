/*
 * Encodes a bitmap once into an in-memory BMP. Each request then gets a separate copy of that
 * image, together with a fixed file name and extension.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using System.IO;
using System.Windows.Media.Imaging;

namespace Evvovik.ImportModule
{
    public class StaticStreamProvider : IStreamProvider
    {
        private readonly MemoryStream _stream;
        public StaticStreamProvider(BitmapSource bitmapSource)
        {
            _stream = new MemoryStream();

            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(_stream);

            // Rewound so that the first ProvideStream call copies the image from its start.
            _stream.Position = 0;
        }

        public string Filepath => string.Empty;
        public string Filename => "Clipboard.bmp";
        public string Extension => ".bmp";

        public Stream ProvideStream()
        {
            // Using the source's capacity as the initial size avoids reallocations while copying.
            var ms = new MemoryStream(_stream.Capacity);
            _stream.CopyTo(ms);

            ms.Position = 0;
            // Rewinding the cached stream lets the next call copy the whole image again; callers
            // own the returned copy.
            _stream.Position = 0;
            return ms;
        }
    }
}
