using System;
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A 2D image whose pixels live in one unmanaged, zero-initialised block of
    /// Width * Height pixels, row after row without padding (Stride = Width * pixel size, in
    /// bytes). ImageDataPtr points at the first pixel until the image is disposed.
    /// </summary>
    public abstract class Image2DCli<T> : IDisposable where T : unmanaged
    {
        private IntPtr _data;

        protected unsafe Image2DCli(int width, int height)
        {
            if (width < 0)
                throw new ArgumentOutOfRangeException(nameof(width));
            if (height < 0)
                throw new ArgumentOutOfRangeException(nameof(height));
            Width = width;
            Height = height;
            long bytes = (long)width * height * sizeof(T);
            _data = Marshal.AllocHGlobal(new IntPtr(Math.Max(bytes, 1)));
            var p = (byte*)_data.ToPointer();
            for (long i = 0; i < bytes; i++)
                p[i] = 0;
        }

        ~Image2DCli()
        {
            Free();
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Bytes per row.
        /// </summary>
        public unsafe int Stride => Width * sizeof(T);

        public IntPtr ImageDataPtr => _data;

        /// <summary>
        /// The pixel block, for code that hands it on (same as ImageDataPtr).
        /// </summary>
        public IntPtr NativeObject => _data;

        public bool IsNativeObjectValid => _data != IntPtr.Zero;

        public unsafe T this[int x, int y]
        {
            get { return ((T*)CheckedData().ToPointer())[CheckedIndex(x, y)]; }
            set { ((T*)CheckedData().ToPointer())[CheckedIndex(x, y)] = value; }
        }

        /// <summary>
        /// The pixels, row after row.
        /// </summary>
        public unsafe T[] ToArray()
        {
            var result = new T[Width * Height];
            var p = (T*)CheckedData().ToPointer();
            for (int i = 0; i < result.Length; i++)
                result[i] = p[i];
            return result;
        }

        /// <summary>
        /// Overwrites the pixels with <paramref name="pixels"/> (row after row, Width * Height).
        /// </summary>
        public unsafe void CopyFrom(T[] pixels)
        {
            if (pixels == null)
                throw new ArgumentNullException(nameof(pixels));
            if (pixels.Length != Width * Height)
                throw new ArgumentException("Pixel count does not match the image size.", nameof(pixels));
            var p = (T*)CheckedData().ToPointer();
            for (int i = 0; i < pixels.Length; i++)
                p[i] = pixels[i];
        }

        public void Dispose()
        {
            Free();
            GC.SuppressFinalize(this);
        }

        private void Free()
        {
            if (_data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_data);
                _data = IntPtr.Zero;
            }
        }

        private IntPtr CheckedData()
        {
            if (_data == IntPtr.Zero)
                throw new ObjectDisposedException(GetType().Name);
            return _data;
        }

        private int CheckedIndex(int x, int y)
        {
            if (x < 0 || x >= Width)
                throw new ArgumentOutOfRangeException(nameof(x));
            if (y < 0 || y >= Height)
                throw new ArgumentOutOfRangeException(nameof(y));
            return x + y * Width;
        }
    }
}
