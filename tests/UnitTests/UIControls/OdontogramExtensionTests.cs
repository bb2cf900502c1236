using VelnoLin.Fundamentals.UI.Controls.Odontogram;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using Xunit;

namespace UnitTests.UIControls
{
    public class OdontogramExtensionTests
    {
        // Facts, not theories: the enum's assembly carries a WPF attribute (ThemeInfo) that Mono can't load, and xunit's
        // discovery then drops theories with values of that enum.
        [Fact]
        public void PermanentToothGivesItsQuadrantAndNumber()
        {
            Assert.Equal(4, OdontogramAnatomicRegionName.Tooth48.GetToothQuadrantNumber());
            Assert.Equal(8, OdontogramAnatomicRegionName.Tooth48.GetToothNumber());
        }

        [Fact]
        public void DeciduousToothFoldsOntoPermanentQuadrant()
        {
            Assert.Equal(1, OdontogramAnatomicRegionName.Tooth51.GetToothQuadrantNumber());
            Assert.Equal(1, OdontogramAnatomicRegionName.Tooth51.GetToothNumber());
        }

        [Fact]
        public void RegionWithoutToothNumberGivesMinusOne()
        {
            Assert.Equal(-1, OdontogramAnatomicRegionName.Canine_Maxillary_Left.GetToothQuadrantNumber());
            Assert.Equal(-1, OdontogramAnatomicRegionName.Canine_Maxillary_Left.GetToothNumber());
        }
    }
}
