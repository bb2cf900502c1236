using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>The turning and mirroring rules of the raster image frames.</summary>
    public class RasterFrameTests
    {
        [Fact]
        public void RasterFrame_TurnsByQuarterTurnsWithinOneTurn_AndImagesOnTheirSideSwapWidthAndHeight()
        {
            // Angles normalize into one turn: -90 becomes 270. The 9 is the number of decimal
            // places compared.
            Assert.Equal(270, RasterImageOrientation.Normalize(-90), 9);
            Assert.True(RasterImageOrientation.IsQuarterTurn(-270));
            Assert.False(RasterImageOrientation.IsQuarterTurn(90.5));
            // Only quarter turns such as 90 or 270 put the image on its side and swap width and
            // height; 180 does not.
            Assert.True(RasterImageOrientation.SwapsSides(-90));
            Assert.False(RasterImageOrientation.SwapsSides(180));
            // A restored frame at 90 degrees whose image was turned back to 0 turns on by 270.
            Assert.Equal(270, RasterImageOrientation.TurnBetween(90, 0), 9);
        }

        [Fact]
        public void RasterFrame_MirroringOnScreen_MirrorsTheOtherAxisOfAStoredImageOnItsSide()
        {
            // At 0 degrees the mirrorings combine: vertical plus horizontal gives all axes.
            Assert.Equal(AxisAligned2DMirroring.All, RasterImageOrientation.Mirror(AxisAligned2DMirroring.Vertical, AxisAligned2DMirroring.Horizontal, 0));
            // At 90 degrees a horizontal mirroring on screen becomes vertical on the stored image.
            Assert.Equal(AxisAligned2DMirroring.Vertical, RasterImageOrientation.Mirror(AxisAligned2DMirroring.None, AxisAligned2DMirroring.Horizontal, 90));
            Assert.Equal(AxisAligned2DMirroring.None, RasterImageOrientation.Mirror(AxisAligned2DMirroring.Horizontal, AxisAligned2DMirroring.Vertical, 270));
        }
    }
}
