using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Data.Dto;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// A restored workspace shows its media in the order of its stored frames, and each restored frame takes the title
    /// of the stored frame of its medium (one of its own frame type first). (Workspaces and frames carry WPF members
    /// that Mono cannot load, so the rules are asked directly.)
    /// </summary>
    public class StoredMediaFramesTests
    {
        [Fact]
        public void RestoredFrames_FollowTheStoredOrder_AndTakeTheTitlesOfTheirStoredFrames()
        {
            Guid volume = Guid.NewGuid(), image = Guid.NewGuid();
            const string slice = "Slice, Frames", threeD = "3D, Frames";
            var workspace = new MediaWorkspaceDto
            {
                MediaFrameDtos = new List<MediaFrameDto>
                {
                    new MediaFrameDto { MediaBaseGuid = volume, Title = "Axial", FrameTypeQualifiedName = slice },
                    new MediaFrameDto { MediaBaseGuid = image, Title = "Bitewing", FrameTypeQualifiedName = "Raster" },
                    new MediaFrameDto { MediaBaseGuid = null, Title = "empty" },
                    new MediaFrameDto { MediaBaseGuid = volume, Title = "Rendering", FrameTypeQualifiedName = threeD }
                }
            };

            Assert.Equal(new[] { volume, image }, StoredMediaFrames.MediaInFrameOrder(workspace));

            var matches = StoredMediaFrames.Match(workspace.MediaFrameDtos, new[]
            {
                Tuple.Create((Guid?)volume, threeD), Tuple.Create((Guid?)image, "Raster"), Tuple.Create((Guid?)volume, "Other"),
                Tuple.Create((Guid?)volume, slice)
            });

            Assert.Equal(new[] { "Rendering", "Bitewing", "Axial", null }, matches.Select(match => match?.Title));
        }
    }
}
