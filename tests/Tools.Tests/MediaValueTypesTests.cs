using System;
using System.Linq;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using Xunit;

namespace Tools.Tests
{
    public class MediaValueTypesTests
    {
        [Fact]
        public void VolumeHeader_SizesRoundBitsUpToWholeBytes()
        {
            // 12 allocated bits round up to 2 bytes per voxel. A slice is 512 * 400 * 2 = 409,600
            // bytes and the volume is 300 slices, 122,880,000 bytes.
            var header = new VolumeHeader(512, 400, 300, 0.2, 0.2, 0.25, 12, 12);

            Assert.Equal(2, header.BytesPerVoxel);
            Assert.Equal(512L * 400 * 2, header.SliceSizeInBytes);
            Assert.Equal(512L * 400 * 2 * 300, header.VolumeSizeInBytes);
            // Exactly 8 bits fill one byte, so nothing is rounded up.
            Assert.Equal(1, new VolumeHeader(4, 4, 4, 1, 1, 1, 8, 8).BytesPerVoxel);
        }

        [Fact]
        public void VolumeHeader_RejectsMoreDataBitsThanAllocated()
        {
            // 12 data bits cannot fit into 8 allocated ones.
            Assert.Throws<ArgumentOutOfRangeException>(() => new VolumeHeader(4, 4, 4, 1, 1, 1, 8, 12));
        }

        [Fact]
        public void ValueWithFallback_PrefersTheOwnValueThenTheFallbackAndThrowsWithNeither()
        {
            var own = new ValueWithFallback<int>(3, 7);
            var fallback = new ValueWithFallback<int>(null, 7);
            // With neither value HasValue is false, and reading Value throws instead of giving
            // default.
            var none = new ValueWithFallback<int>(null, null);

            Assert.Equal(3, own.Value);
            Assert.False(own.IsFallback);
            Assert.Equal(7, fallback.Value);
            Assert.True(fallback.IsFallback);
            Assert.False(none.HasValue);
            Assert.Throws<InvalidOperationException>(() => none.Value);
        }

        [Fact]
        public void ClassicRegionCollection_SafeDeserializeSkipsBlanksAndRepeatsAndNeverThrows()
        {
            Assert.Empty(ClassicRegionCollection.SafeDeserialize(null));
            Assert.Empty(ClassicRegionCollection.SafeDeserialize("  "));

            // Commas, semicolons and whitespace all separate entries. Empty entries and the
            // repeated "11" are dropped, and first-seen order is kept.
            var regions = ClassicRegionCollection.SafeDeserialize("11, 12;13  11,,");

            Assert.Equal(new[] { "11", "12", "13" }, regions.ToArray());
            Assert.Equal("11,12,13", regions.Serialize());
            // Serialize's output parses back to the same regions, so the round trip loses nothing.
            Assert.Equal(regions.ToArray(), ClassicRegionCollection.SafeDeserialize(regions.Serialize()).ToArray());
            Assert.Empty(ClassicRegionCollection.SafeBuild(null));
        }
    }
}
