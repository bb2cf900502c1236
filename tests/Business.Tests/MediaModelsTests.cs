using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The rules of the media models that hold no WPF type: which model the media factory makes for a
    /// descriptor, and how a volume model holds its voxels in chunks of whole slices. (The models
    /// themselves can't be made under Mono: their interface carries a WPF preview image.)
    /// </summary>
    public class MediaModelsTests
    {
        [Fact]
        public void ModelKind_FollowsTheDescriptorCategory_ElseTheKindAskedFor()
        {
            Assert.Equal(MediaModelKind.Scan, MediaModelKinds.Choose(MediaCategory.Scan, null));
            Assert.Equal(MediaModelKind.Volume, MediaModelKinds.Choose(MediaCategory.Volume, MediaModelKind.Scan));
            Assert.Equal(MediaModelKind.Surface, MediaModelKinds.Choose(MediaCategory.Surface, MediaModelKind.Mesh));

            // A descriptor not known, or of a category no model holds, leaves the kind asked for.
            Assert.Equal(MediaModelKind.RasterImage, MediaModelKinds.Choose(null, MediaModelKind.RasterImage));
            Assert.Equal(MediaModelKind.Mesh, MediaModelKinds.Choose(MediaCategory.Report, MediaModelKind.Mesh));
            Assert.Null(MediaModelKinds.Choose(MediaCategory.Audio, null));
            Assert.Null(MediaModelKinds.Choose(null, null));
        }

        [Fact]
        public void VolumeChunks_HoldWholeSlicesUpToTheLimit_AndTheLastHoldsTheRest()
        {
            // 4 x 3 voxels of 2 bytes: 24 bytes a slice, 5 slices.
            var header = new VolumeHeader(4, 3, 5, 0.1, 0.1, 0.2, 16, 12);
            var voxels = Enumerable.Range(0, 120).Select(value => (byte)value).ToArray();

            var chunks = VolumeChunks.Split(voxels, header, 50);

            Assert.Equal(new[] { 48, 48, 24 }, chunks.Select(chunk => chunk.Length));
            Assert.Equal(voxels, chunks.SelectMany(chunk => chunk));

            // A slice larger than the limit is a chunk of its own.
            Assert.Equal(5, VolumeChunks.Split(voxels, header, 10).Length);
        }

        [Fact]
        public void VolumeChunks_ReadFromAStreamThatEndsEarly_Throws()
        {
            var header = new VolumeHeader(4, 3, 5, 0.1, 0.1, 0.2, 8, 8);

            Assert.Throws<EndOfStreamException>(() => VolumeChunks.Read(new MemoryStream(new byte[59]), header, 1000));
        }
    }
}
