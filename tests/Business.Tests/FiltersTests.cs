using System;
using System.Runtime.InteropServices;
using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Business.Tests
{
    public class FiltersTests
    {
        /// <summary>Runs a filter in place over a pinned copy of the pixels and returns them.</summary>
        private static byte[] ApplyInPlace(IOwsViewFilter filter, byte[] pixels, uint width, uint height, PixelColorFormat format, uint maxGrayValue)
        {
            // Works on a copy, so the caller's array stays unchanged and can be reused as the
            // expected input.
            var data = (byte[])pixels.Clone();
            // Pinned so the collector cannot move the array while the filter works through its raw
            // address.
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // One model serves as both input and output, so the filter runs in place.
                var model = new FilterData2D { Data = handle.AddrOfPinnedObject(), Width = width, Height = height, Stride = width, Format = format, MaxGrayValue = maxGrayValue };
                filter.SetInput(model);
                filter.SetOutput(model);
                filter.Apply();
            }
            finally
            {
                // Freed in finally, so a filter that throws, as in the colour test, does not leave
                // the array pinned.
                handle.Free();
            }
            return data;
        }

        [Fact]
        public void InversionFilter_Gray8_InvertsAgainstTheMaximumGrayValue()
        {
            // With a maximum of 200, 0 becomes 200 and 50 becomes 150.
            var result = ApplyInPlace(new InversionFilter(), new byte[] { 0, 50, 200, 250 }, 4, 1, PixelColorFormat.Gray8, 200);

            // Values at or above the maximum end up black.
            Assert.Equal(new byte[] { 200, 150, 0, 0 }, result);
        }

        [Fact]
        public void InversionFilter_SeparateBuffers_AreRejected()
        {
            // The addresses 1 and 2 are never valid memory. The test only passes if the differing
            // buffers are rejected before any pixel is read.
            var input = new FilterData2D { Data = new IntPtr(1), Width = 1, Height = 1, Stride = 1, Format = PixelColorFormat.Gray8, MaxGrayValue = 255 };
            var output = new FilterData2D { Data = new IntPtr(2), Width = 1, Height = 1, Stride = 1, Format = PixelColorFormat.Gray8, MaxGrayValue = 255 };
            var filter = new InversionFilter();
            filter.SetInput(input);
            filter.SetOutput(output);

            Assert.Throws<InvalidOperationException>(() => filter.Apply());
        }

        [Fact]
        public void InversionFilter_ColorImage_IsRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => ApplyInPlace(new InversionFilter(), new byte[3], 1, 1, PixelColorFormat.Rgb24, 255));
        }

        [Fact]
        public void MedianFilter_Gray8_RemovesASinglePixelSpike()
        {
            // A 3x3 image with 255 at the centre and 10 everywhere else. The centre's
            // neighbourhood has eight 10s, so its median is 10. Only the centre is asserted, so
            // border handling is left open.
            var pixels = new byte[] { 10, 10, 10, 10, 255, 10, 10, 10, 10 };

            var result = ApplyInPlace(new MedianFilter(), pixels, 3, 3, PixelColorFormat.Gray8, 255);

            Assert.Equal(10, result[4]);
        }

        [Fact]
        public void UnsharpFilter_IsEqualTo_ComparesAllFourSettings()
        {
            var filter = new UnsharpFilter(new UnsharpFilterParameters(1, 3, 50, 2));

            Assert.True(filter.IsEqualTo(new UnsharpFilter(new UnsharpFilterParameters(1, 3, 50, 2))));
            // Only the fourth value differs, which shows that it takes part in the comparison.
            Assert.False(filter.IsEqualTo(new UnsharpFilter(new UnsharpFilterParameters(1, 3, 50, 3))));
            // A filter of another type is never equal, even though both are filters.
            Assert.False(filter.IsEqualTo(new MedianFilter()));
        }
    }
}
