using VelnoLin.Fundamentals.UI.Controls.Odontogram;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using Xunit;

namespace UnitTests.UIControls
{
    public class OdontogramExtensionTests
    {
        [Theory]
        [InlineData(OdontogramAnatomicRegionName.Tooth48, 4, 8)]
        public void PermanentToothGivesItsQuadrantAndNumber(OdontogramAnatomicRegionName region, int quadrant, int number)
        {
            Assert.Equal(quadrant, region.GetToothQuadrantNumber());
            Assert.Equal(number, region.GetToothNumber());
        }

        [Theory]
        [InlineData(OdontogramAnatomicRegionName.Tooth51, 1, 1)]
        public void DeciduousToothFoldsOntoPermanentQuadrant(OdontogramAnatomicRegionName region, int quadrant, int number)
        {
            Assert.Equal(quadrant, region.GetToothQuadrantNumber());
            Assert.Equal(number, region.GetToothNumber());
        }

        [Fact]
        public void RegionWithoutToothNumberGivesMinusOne()
        {
            Assert.Equal(-1, OdontogramAnatomicRegionName.Canine_Maxillary_Left.GetToothQuadrantNumber());
            Assert.Equal(-1, OdontogramAnatomicRegionName.Canine_Maxillary_Left.GetToothNumber());
        }
    }
}
