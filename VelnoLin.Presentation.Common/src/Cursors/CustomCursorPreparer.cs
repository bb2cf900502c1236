using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Common.Cursors
{
    /// <summary>
    /// Makes mouse cursors that show a picture, e.g. the image being dragged, with a badge that
    /// counts the dragged items when there are several.
    /// </summary>
    public static class CustomCursorPreparer
    {
        private const int MaxCursorSize = 256;

        /// <summary>
        /// A cursor showing <paramref name="brush"/> in a rectangle of <paramref name="size"/>
        /// (at most 256 x 256 pixels) with the opacity <paramref name="alpha"/> (0 transparent to
        /// 255 opaque); when <paramref name="itemCount"/> is above one, the count is shown in a
        /// badge at the top right corner. The pointer's hot spot is the top left corner.
        /// </summary>
        public static Cursor GetCustomCursor(Brush brush, Size size, int itemCount, int alpha)
        {
            int width = (int)Math.Max(1, Math.Min(MaxCursorSize, Math.Round(size.Width)));
            int height = (int)Math.Max(1, Math.Min(MaxCursorSize, Math.Round(size.Height)));

            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.PushOpacity(Math.Max(0, Math.Min(255, alpha)) / 255.0);
                context.DrawRectangle(brush, null, new Rect(0, 0, width, height));
                context.Pop();

                if (itemCount > 1)
                {
                    DrawCountBadge(context, itemCount, width);
                }
            }

            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            return new Cursor(new MemoryStream(ToCursorFile(bitmap, width, height)));
        }

        private static void DrawCountBadge(DrawingContext context, int itemCount, int width)
        {
            var text = new FormattedText(
                itemCount.ToString(CultureInfo.CurrentCulture),
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Segoe UI"),
                14,
                Brushes.White,
                1.0);
            double radius = Math.Max(text.Width, text.Height) / 2 + 4;
            var center = new Point(width - radius - 1, radius + 1);
            context.DrawEllipse(Brushes.SteelBlue, new Pen(Brushes.White, 1), center, radius, radius);
            context.DrawText(text, new Point(center.X - text.Width / 2, center.Y - text.Height / 2));
        }

        /// <summary>
        /// A .cur file holding the bitmap as its one PNG image: the 6-byte header, the 16-byte
        /// directory entry (with the hot spot) and the PNG data.
        /// </summary>
        private static byte[] ToCursorFile(BitmapSource bitmap, int width, int height)
        {
            byte[] png;
            using (var pngStream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(pngStream);
                png = pngStream.ToArray();
            }

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((ushort)0); // reserved
                writer.Write((ushort)2); // image type: cursor
                writer.Write((ushort)1); // number of images
                writer.Write((byte)(width >= MaxCursorSize ? 0 : width));
                writer.Write((byte)(height >= MaxCursorSize ? 0 : height));
                writer.Write((byte)0); // no palette
                writer.Write((byte)0); // reserved
                writer.Write((ushort)0); // hot spot x
                writer.Write((ushort)0); // hot spot y
                writer.Write((uint)png.Length);
                writer.Write((uint)22); // offset of the image data
                writer.Write(png);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
