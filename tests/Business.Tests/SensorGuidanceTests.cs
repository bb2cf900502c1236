using System.Linq;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// A viewset exposure's box asks for the guide picture of its sensor holder, regions and sensor orientation (130's
    /// InstanceItemViewModel): the picture whose regions and orientation fit, or none.
    /// </summary>
    public class SensorGuidanceTests
    {
        [Fact]
        public void GuidePicture_FitsTheBoxsRegionsAndOrientation_OrIsNone()
        {
            IAnatomicRegion[] Regions(params AnatomicRegionName[] names) =>
                names.Select(name => ProxyFake<IAnatomicRegion>.Create(("get_LogicalName", _ => name))).ToArray();

            Assert.Equal("Standard.Horizontal.Bitewing.Left.png", SensorGuidanceExtensions.TryGetSensorGuidanceFileName(
                SensorOrientation.HorizontalLeft, SensorHolderSystem.Standard, Regions(AnatomicRegionName.BitewingLeft)));
            Assert.Equal("Standard.Maxillary.Anterior.Left.png", SensorGuidanceExtensions.TryGetSensorGuidanceFileName(
                SensorOrientation.Vertical, SensorHolderSystem.Standard, Regions(AnatomicRegionName.Tooth21)));
            Assert.Null(SensorGuidanceExtensions.TryGetSensorGuidanceFileName(
                SensorOrientation.Vertical, SensorHolderSystem.Standard, Regions(AnatomicRegionName.Tooth21, AnatomicRegionName.Tooth36)));
        }
    }
}
