// Stand-in for the Direct3D 2D texture of part 123 (Evvovik.Quatato.Visualization.Native, decompiled
// C++/CLI over DirectX, not rebuilt here). The texture keeps its pixels as a WPF bitmap, which the
// stand-in render engine draws.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.DX
{
    public class TextureBitmap2D : Texture2D
    {
        public TextureBitmap2D()
            : base(TextureFormatType.ColorAlpha)
        {
        }

        /// <summary>The texture's pixels; null until data is set.</summary>
        public BitmapSource Bitmap { get; private set; }

        public override void SetData(BitmapSource bitmapSource)
        {
            Store(bitmapSource);
        }

        public override void SetData(Image2DUShortCli image, ITransferFuncLutProvider<uint> lutProvider)
        {
            var lut = lutProvider.Lut;
            Store(image, value => lut[Math.Min(value, lut.Length - 1)]);
        }

        public override void SetData(Image2DUShortCli image, ITransferFuncLutProvider<byte> lutProvider)
        {
            var lut = lutProvider.Lut;
            Store(image, value => Gray(lut[Math.Min(value, lut.Length - 1)]));
        }

        public override void SetData(Image2DUShortCli image, ITransferFuncLutProvider<ushort> lutProvider)
        {
            var lut = lutProvider.Lut;
            Store(image, value => Gray((byte)(lut[Math.Min(value, lut.Length - 1)] >> 8)));
        }

        public override void SetData(RasterImageHeader srcImageHeader, Action<TextureHandle> fillAction)
        {
            var buffer = new byte[srcImageHeader.Stride * srcImageHeader.PixelHeight];
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                fillAction(new TextureHandle(new Int32Rect(0, 0, srcImageHeader.PixelWidth, srcImageHeader.PixelHeight),
                    handle.AddrOfPinnedObject(), srcImageHeader.Stride));
            }
            finally
            {
                handle.Free();
            }
            Store(BitmapSource.Create(srcImageHeader.PixelWidth, srcImageHeader.PixelHeight, 96, 96, srcImageHeader.Format, null,
                buffer, srcImageHeader.Stride));
        }

        private static uint Gray(byte value)
        {
            return 0xFF000000u | ((uint)value << 16) | ((uint)value << 8) | value;
        }

        private void Store(Image2DUShortCli image, Func<ushort, uint> toArgb)
        {
            var source = image.ToArray();
            var pixels = new uint[source.Length];
            for (var i = 0; i < source.Length; i++)
                pixels[i] = toArgb(source[i]);
            Store(BitmapSource.Create(image.Width, image.Height, 96, 96, PixelFormats.Bgra32, null, pixels, image.Width * 4));
        }

        private void Store(BitmapSource bitmap)
        {
            if (bitmap.CanFreeze)
                bitmap.Freeze();
            Bitmap = bitmap;
            Width = bitmap.PixelWidth;
            Height = bitmap.PixelHeight;
        }
    }
}
