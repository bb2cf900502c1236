/*
 * Carries a source rectangle, a native pointer to a destination buffer and that buffer's stride,
 * all fixed at construction and read-only afterwards.
 */
using System;
using System.Windows;

namespace Evvovik.Quatato.Utilities
{
    public class TextureHandle
    {
        private readonly Int32Rect _srcRect;
        /// <summary>
        /// Only the address is stored: this class neither allocates nor releases the memory it
        /// points to.
        /// </summary>
        private readonly IntPtr _destBuffer;
        private readonly int _destBufferStride;

        public TextureHandle(Int32Rect srcRect, IntPtr destBuffer, int destBufferStride)
        {
            _srcRect = srcRect;
            _destBuffer = destBuffer;
            _destBufferStride = destBufferStride;
        }

        public int DestBufferStride
        {
            get { return _destBufferStride; }
        }

        public IntPtr DestBuffer
        {
            get { return _destBuffer; }
        }

        public Int32Rect SourceBufferRect
        {
            get { return _srcRect; }
        }
    }
}
