using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// Renders a medium as it is shown, without a view: a raster image's stored pixels turned by
    /// its rotation and mirrored by its mirroring, any other medium's preview image. The picture is
    /// scaled uniformly to fit the asked size and centered on a black background.
    /// </summary>
    public class MediaBaseModelRenderer : IRenderer, IDisposable
    {
        private IMediaBaseModel _mediaModel;

        public MediaBaseModelRenderer(IMediaBaseModel mediaModel)
        {
            _mediaModel = mediaModel ?? throw new ArgumentNullException(nameof(mediaModel));
        }

        /// <summary>
        /// A frozen bitmap of <paramref name="size"/> pixels (at 96 dpi); null when the medium has
        /// nothing to show (no pixels and no preview) or the size is empty.
        /// </summary>
        public virtual BitmapSource Render(Size size)
        {
            return Render(size, 96, out _);
        }

        /// <summary>
        /// Renders as <see cref="Render(Size)"/> does, into a bitmap of <paramref name="dpi"/>;
        /// <paramref name="scale"/> is the rendered pixels per pixel of the source image (0 without a bitmap).
        /// </summary>
        protected BitmapSource Render(Size size, double dpi, out double scale)
        {
            scale = 0;
            var mediaModel = _mediaModel ?? throw new ObjectDisposedException(nameof(MediaBaseModelRenderer));

            int width = (int)Math.Round(size.Width);
            int height = (int)Math.Round(size.Height);
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            BitmapSource source = GetSourceImage(mediaModel, out double rotation, out AxisAligned2DMirroring mirroring);
            if (source == null)
            {
                return null;
            }

            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // Drawn in pixels, whatever the bitmap's dpi.
                context.PushTransform(new ScaleTransform(96 / dpi, 96 / dpi));
                context.DrawRectangle(Brushes.Black, null, new Rect(0, 0, width, height));

                // The picture as shown (turned, mirrored) around its center, fitted into the target.
                Rect shown = new RotateTransform(rotation).TransformBounds(new Rect(0, 0, source.PixelWidth, source.PixelHeight));
                scale = Math.Min(width / shown.Width, height / shown.Height);

                var transform = new TransformGroup();
                transform.Children.Add(new TranslateTransform(-source.PixelWidth / 2.0, -source.PixelHeight / 2.0));
                transform.Children.Add(new ScaleTransform(
                    (mirroring & AxisAligned2DMirroring.Horizontal) != 0 ? -1 : 1,
                    (mirroring & AxisAligned2DMirroring.Vertical) != 0 ? -1 : 1));
                transform.Children.Add(new RotateTransform(rotation));
                transform.Children.Add(new ScaleTransform(scale, scale));
                transform.Children.Add(new TranslateTransform(width / 2.0, height / 2.0));

                context.PushTransform(transform);
                context.DrawImage(source, new Rect(0, 0, source.PixelWidth, source.PixelHeight));
                context.Pop();
                context.Pop();
            }

            var bitmap = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        public void Dispose()
        {
            _mediaModel = null;
        }

        /// <summary>
        /// The picture to draw with the turn and mirroring it is shown with.
        /// </summary>
        protected virtual BitmapSource GetSourceImage(IMediaBaseModel mediaModel, out double rotation, out AxisAligned2DMirroring mirroring)
        {
            rotation = 0;
            mirroring = AxisAligned2DMirroring.None;

            if (mediaModel is IRasterImageModel rasterImageModel)
            {
                IOwsRasterImage rasterImage = rasterImageModel.GetDefaultSourceInstance()?.RasterImage;
                if (rasterImage != null)
                {
                    rotation = rasterImageModel.Rotation;
                    mirroring = rasterImageModel.Mirroring;
                    return rasterImage.ToOwsBitmapSource();
                }
            }

            // The preview already shows the medium turned and mirrored.
            return mediaModel.PreviewImage;
        }
    }
}
