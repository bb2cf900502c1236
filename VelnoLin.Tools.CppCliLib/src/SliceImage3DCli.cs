using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A volume as a stack of Depth slices of Width * Height voxels; each slice is a 2D image of
    /// its own. VoxelSize gives the spacing along X, Y and Z.
    /// </summary>
    public abstract class SliceImage3DCli<T, TSlice> : IDisposable
        where T : unmanaged
        where TSlice : Image2DCli<T>
    {
        private readonly List<TSlice> _slices;

        protected SliceImage3DCli(int width, int height, int depth)
        {
            // Only depth is checked here; width and height go to each slice. Depth 0 is allowed:
            // there are no slices, NativeObject is zero and IsNativeObjectValid is false.
            if (depth < 0)
                throw new ArgumentOutOfRangeException(nameof(depth));
            Width = width;
            Height = height;
            Depth = depth;
            // The spacing is 1 on each axis until set.
            VoxelSize = new Vector3D(1, 1, 1);
            _slices = new List<TSlice>(depth);
            for (int z = 0; z < depth; z++)
                _slices.Add(CreateSlice(width, height));
        }

        public int Width { get; }

        public int Height { get; }

        public int Depth { get; }

        public Vector3D VoxelSize { get; set; }

        /// <summary>
        /// The first slice's pixel block (zero once disposed).
        /// </summary>
        public IntPtr NativeObject => _slices.Count > 0 ? _slices[0].ImageDataPtr : IntPtr.Zero;

        /// <summary>
        /// Valid only when every slice is valid. A volume without slices counts as invalid.
        /// </summary>
        public bool IsNativeObjectValid => _slices.Count > 0 && _slices.TrueForAll(s => s.IsNativeObjectValid);

        public TSlice GetSlice(int z)
        {
            // Only z is checked here; x and y are left to the slice's own indexer.
            if (z < 0 || z >= Depth)
                throw new ArgumentOutOfRangeException(nameof(z));
            return _slices[z];
        }

        public T this[int x, int y, int z]
        {
            get { return GetSlice(z)[x, y]; }
            set { GetSlice(z)[x, y] = value; }
        }

        public void Dispose()
        {
            // The slices stay in the list after disposal, so GetSlice still returns them.
            foreach (var slice in _slices)
                slice.Dispose();
        }

        protected abstract TSlice CreateSlice(int width, int height);
    }

    public class SliceImage3DUShortCli : SliceImage3DCli<ushort, Image2DUShortCli>
    {
        public SliceImage3DUShortCli(int width, int height, int depth)
            : base(width, height, depth)
        {
        }

        protected override Image2DUShortCli CreateSlice(int width, int height) => new Image2DUShortCli(width, height);
    }

    public class SliceImage3DUCharCli : SliceImage3DCli<byte, Image2DUCharCli>
    {
        public SliceImage3DUCharCli(int width, int height, int depth)
            : base(width, height, depth)
        {
        }

        protected override Image2DUCharCli CreateSlice(int width, int height) => new Image2DUCharCli(width, height);
    }

    public class SliceImage3DUIntCli : SliceImage3DCli<uint, Image2DUIntCli>
    {
        public SliceImage3DUIntCli(int width, int height, int depth)
            : base(width, height, depth)
        {
        }

        protected override Image2DUIntCli CreateSlice(int width, int height) => new Image2DUIntCli(width, height);
    }

    /// <summary>
    /// An 8-bit image (see <see cref="Image2DCli{T}"/>).
    /// </summary>
    public class Image2DUCharCli : Image2DCli<byte>
    {
        public Image2DUCharCli(int width, int height)
            : base(width, height)
        {
        }
    }

    /// <summary>
    /// A 32-bit unsigned image (see <see cref="Image2DCli{T}"/>).
    /// </summary>
    public class Image2DUIntCli : Image2DCli<uint>
    {
        public Image2DUIntCli(int width, int height)
            : base(width, height)
        {
        }
    }
}
