/*
 * Wraps a Direct3D 9 volume texture for managed callers. It records the texel format chosen at
 * construction and starts with zero dimensions, a null texture pointer and empty brick lists, all
 * exposed through read-only properties. Each public SetData overload takes managed slice-volume
 * wrappers, checks that the fixed format suits the volume type, casts each wrapper's NativeObject
 * to the matching native image pointer, and hands it to the pointer-taking SetData overload of
 * this class. Both paths through Dispose end in Release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using log4net;
using VelnoLin.Tools.CppLib;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.DX
{
    public partial class Texture3DDX : IDisposable
    {
        /// <summary>
        /// The format cannot change after construction because m_format is readonly. Dimensions
        /// start at zero and m_pTexture at null, since nothing here allocates a texture.
        /// </summary>
        public unsafe Texture3DDX(TextureFormatType format)
        {
            m_format = format;
            m_height = 0;
            m_width = 0;
            m_depth = 0;
            m_pTexture = null;
            m_Bricks = new List<Tuple<int, bool>>();
            m_BrickSliceOrientations = new List<int>();
            m_BrickXIndices = new List<int>();
            m_BrickYIndices = new List<int>();
            m_BrickZIndices = new List<int>();
        }

        public int Height
        {
            get { return m_height; }
        }

        public int Width
        {
            get { return m_width; }
        }

        public int Depth
        {
            get { return m_depth; }
        }

        public TextureFormatType TextureFormat
        {
            get { return m_format; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. A caller that adds or removes entries
        /// changes this texture's brick state directly, and the same holds for the orientation and
        /// index lists below.
        /// </summary>
        public List<Tuple<int, bool>> Bricks
        {
            get { return m_Bricks; }
        }


        public List<int> BrickOrientations
        {
            get { return m_BrickSliceOrientations; }
        }

        public List<int> BrickXIndices
        {
            get { return m_BrickXIndices; }
        }
   public List<int> BrickYIndices
        {
            get { return m_BrickYIndices; }
        }
   public List<int> BrickZIndices
        {
            get { return m_BrickZIndices; }
        }

        /// <summary>
        /// Only a Gray16 texture accepts a 16-bit volume. The format check runs before NativeObject
        /// is read, so a mismatch throws without touching the native image.
        /// </summary>
        public virtual void SetData(SliceImage3DUShortCli volume)
        {
            if (volume == null)
            { throw new ArgumentNullException("volume"); }

            if (m_format != TextureFormatType.Gray16) 
            { throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.Gray16 format"); }

            unsafe
            {
                // The pointer's static type decides which native SetData overload receives the
                // call.
                var nativeObject = (SliceImage3DUShort*)volume.NativeObject;
                SetData(nativeObject);
            }
        }

        /// <summary>
        /// An 8-bit volume alone requires a Gray8 texture.
        /// </summary>
        public virtual void SetData(SliceImage3DUCharCli volume)
        {
            if (volume == null)
            { throw new ArgumentNullException("volume"); }

            if (m_format != TextureFormatType.Gray8)
            { throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.Gray8 format"); }

            unsafe
            {
                var nativeObject = (SliceImage3DUChar*)volume.NativeObject;
                SetData(nativeObject);
            }
        }

        public virtual void SetData(SliceImage3DUCharCli volume, SliceImage3DUIntCli gradientVolume)
        {
            unsafe
            {
                // The volume and its gradient volume are passed together to the two-pointer native
                // overload.
                var nativeObject = (SliceImage3DUChar*)volume.NativeObject;
                var gradientNativeObject = (SliceImage3DUInt*)gradientVolume.NativeObject;
                SetData(nativeObject, gradientNativeObject);
            }
        }

        public virtual unsafe void SetData(SliceImage3DUCharCli volume, SliceImage3DUIntCli gradientVolume, int bricks, int* paddedSize)
        {
            if (volume == null)
            { throw new ArgumentNullException("volume"); }

            // A gradient volume with 8-bit data requires ColorAlpha. The bricks count and the
            // paddedSize pointer are forwarded unchanged and are not read here.
            if (m_format != TextureFormatType.ColorAlpha)
            { throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.ColorAlpha format"); }

            var nativeObject = (SliceImage3DUChar*)volume.NativeObject;
            var gradientNativeObject = (SliceImage3DUInt*)gradientVolume.NativeObject;
            SetData(nativeObject, gradientNativeObject, bricks, paddedSize);
        }

        public virtual unsafe void SetData(SliceImage3DUCharCli volume, SliceImage3DUIntCli gradientVolume, int bricksPerAxis, int slicesCount, int* paddedSize)
        {
            if (volume == null)
            { throw new ArgumentNullException("volume"); }

            // The format check matches the previous overload. bricksPerAxis and slicesCount are
            // handed on as given, with no range check in this method.
            if (m_format != TextureFormatType.ColorAlpha)
            { throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.ColorAlpha format"); }

            var nativeObject = (SliceImage3DUChar*)volume.NativeObject;
            var gradientNativeObject = (SliceImage3DUInt*)gradientVolume.NativeObject;
            SetData(nativeObject, gradientNativeObject, bricksPerAxis, slicesCount, paddedSize);
        }

        public unsafe IDirect3DVolumeTexture9* Texture
        {
            // Returns the stored pointer as is, with no reference-count change made here. It is
            // null until a native SetData call assigns it.
            get { return m_pTexture; }
        }

        private bool IsInBounds(int x, int y, int z, int width, int height, int depth)
        {
            // The test is half-open on every axis: with width 4, x = 3 passes and x = 4 fails, and
            // any negative coordinate fails.
            return x >= 0 && x < width && y >= 0 && y < height && z >= 0 && z < depth;
        }

        #region Implementation of IDisposable
        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Both branches call Release, so cleanup is the same whether disposing is true or false.
        /// The attribute lets catch blocks in this method observe corrupted-state exceptions raised
        /// by native code on .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Release();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after the explicit release stops any finalizer from calling
            // Dispose(false), which would run Release a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Member Variables

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Texture3DDX));
        private readonly TextureFormatType m_format;
        private int m_height;
        private int m_width;
        private int m_depth;
        private List<Tuple<int, bool>> m_Bricks;
        private List<int> m_BrickSliceOrientations;
        private List<int> m_BrickXIndices;
        private List<int> m_BrickYIndices;
        private List<int> m_BrickZIndices;
        /// <summary>
        /// Raw unmanaged texture pointer, null from construction until a native SetData assigns it.
        /// </summary>
        private unsafe IDirect3DVolumeTexture9* m_pTexture;

        #endregion
    }
}
