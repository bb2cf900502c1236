using System;
using System.Windows.Media.Imaging;

using VelnoLin.Tools.CppCliLib;

using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A texture resource, that consists of an array of two-dimensional pixel/texels.
    /// </summary>
    public abstract class Texture2D : RenderEngineResource
    {
        /// <summary>
        /// Set only by derived classes, typically when new data is applied.
        /// </summary>
        public int Height { get; protected set; }

        public int Width { get; protected set; }

        /// <summary>
        /// Fixed at construction; no SetData overload changes the format.
        /// </summary>
        public TextureFormatType TextureFormat { get; private set; }

        /// <summary>
        /// Sets the data for this texture from a <see cref="BitmapSource"/>.
        /// </summary>
        /// <param name="bitmapSource">The <see cref="BitmapSource"/> from which to extract the data.</param>
        public abstract void SetData(BitmapSource bitmapSource);

        /// <summary>
        /// Set Texture Data from the Image and a specific Lookup Table
        /// </summary>
        public abstract void SetData(Image2DUShortCli image, ITransferFuncLutProvider<uint> lutProvider);

        /// <summary>
        /// Set Texture Data from the Image and a specific Lookup Table
        /// </summary>
        public abstract void SetData(Image2DUShortCli image, ITransferFuncLutProvider<byte> lutProvider);

        /// <summary>
        /// Set Texture Data from the Image and a specific Lookup Table
        /// </summary>
        public abstract void SetData(Image2DUShortCli image, ITransferFuncLutProvider<ushort> lutProvider);

        /// <summary>
        /// The fill action receives the texture handle and writes the pixels itself, with the
        /// header describing the source raster.
        /// </summary>
        public abstract void SetData(RasterImageHeader srcImageHeader, Action<TextureHandle> fillAction);

        /// <summary>
        /// Derived classes must choose the format up front because it cannot change later.
        /// </summary>
        protected Texture2D(TextureFormatType format)
        {
            TextureFormat = format;
        }
    }
}
