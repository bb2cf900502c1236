using System.Reflection;
using System.Xml.Linq;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The volume import's XML readers (137): a composite without the description property is tolerated.
    /// </summary>
    public class VolumeImportXmlTests
    {
        [Fact]
        public void DoCalculateMemorySize_WithoutDescriptionProperty_IsZero()
        {
            var composite = XElement.Parse("<COMPOSITE><COMPONENTS><COMPONENT><PROPERTY name=\"Other\" value=\"1\"/></COMPONENT></COMPONENTS></COMPOSITE>");
            var method = typeof(EvvovikVolumeTools).GetMethod("DoCalculateMemorySize", BindingFlags.Static | BindingFlags.NonPublic);

            Assert.Equal(0L, (long)method.Invoke(null, new object[] { composite }));
        }
    }
}
