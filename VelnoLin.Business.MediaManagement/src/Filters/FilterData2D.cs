using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Filters
{
    /// <summary>
    /// 2D pixel data handed to a view filter: a raw buffer address with its geometry, format and
    /// the highest gray value the pixels may take. The buffer is owned (and pinned) by the caller.
    /// </summary>
    public class FilterData2D : IFilterData2D
    {
        public IntPtr Data { get; set; }

        public uint Width { get; set; }

        public uint Height { get; set; }

        /// <summary>
        /// Bytes from the start of one row to the start of the next.
        /// </summary>
        public uint Stride { get; set; }

        public PixelColorFormat Format { get; set; }

        public uint MaxGrayValue { get; set; }
    }
}
