using System;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// The 2D pixel data a view filter works on.
    /// </summary>
    public interface IFilterData2D
    {
        IntPtr Data { get; }

        uint Width { get; set; }

        uint Height { get; set; }

        uint Stride { get; set; }

        PixelColorFormat Format { get; set; }

        uint MaxGrayValue { get; }
    }
}
