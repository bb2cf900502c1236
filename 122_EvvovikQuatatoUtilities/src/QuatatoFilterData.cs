/*
 * Bundles the address of a pixel buffer outside managed memory with its layout (stride, width,
 * height, WPF pixel format) and an unsigned maximum value. The constructor stores each argument as
 * given, and the private setters are only called there, so these values stay fixed after
 * construction.
 */
using System;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
    public class QuatatoFilterData
    {
        /// <summary>
        /// No argument is checked, so zero, negative or mismatched sizes pass through unchanged.
        /// </summary>
        public QuatatoFilterData(IntPtr dataPointer, uint maxValue, int stride, int width, int height, PixelFormat format)
        {
            this.DataPtr = dataPointer;
            this.MaxValue = maxValue;
            this.Stride = stride;
            this.Width = width;
            this.Height = height;
            this.Format = format;
        }

        /// <summary>
        /// Holds only the address; nothing in this class allocates, pins or frees that memory, so
        /// it must stay valid while this object is in use.
        /// </summary>
        public IntPtr DataPtr
        {
            get => this._dataPtr;
            private set
            {
                this._dataPtr = value;
            }
        }

        public uint MaxValue
        {
            get => this._maxValue;
            private set
            {
                this._maxValue = value;
            }
        }

        /// <summary>
        /// Kept apart from Width because rows may be padded; under WPF's byte-per-row convention a
        /// 100-pixel Bgra32 row needs at least 400 bytes.
        /// </summary>
        public int Stride
        {
            get => this._stride;
            private set
            {
                this._stride = value;
            }
        }

        public int Width
        {
            get => this._width;
            private set
            {
                this._width = value;
            }
        }

        public int Height
        {
            get => this._height;
            private set
            {
                this._height = value;
            }
        }

        public PixelFormat Format
        {
            get => this._format;
            private set
            {
                this._format = value;
            }
        }

        private IntPtr _dataPtr;
        private uint _maxValue;
        private int _stride;
        private int _width;
        private int _height;
        private PixelFormat _format;
    }
}
