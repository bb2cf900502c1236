using System;
using System.Globalization;
using System.Linq;
using Evvovik.Exposure.Common;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The exposure module's common parts: the indication snippets read from the resources and the
    /// sensor orientation stored with viewset boxes.
    /// </summary>
    public class ExposureCommonViewsetTests
    {
        [Fact]
        public void SnippetRepositoryFactory_PairsButtonAndIndicationTextsPerModality()
        {
            // The invariant culture reads the neutral resource texts.
            var repository = new SnippetRepositoryFactory().CreateLocalizedRepo(CultureInfo.InvariantCulture);

            var common = repository.TextTemplates.ToList();
            // Each index pairs a short button text with its long indication text.
            Assert.Equal(new[] { 1, 2 }, common.Select(text => text.Index));
            Assert.Equal("Caries", common[0].ShortText);
            Assert.Equal("Suspected caries.", common[0].LongText);

            // Each modality reads only its own prefix.
            var ceph = Assert.Single(repository.TextTemplatesForCeph);
            Assert.Equal("Orthodontic analysis", ceph.ShortText);
            Assert.Single(repository.TextTemplatesFor3D);
            Assert.Single(repository.TextTemplatesForPan);
            Assert.Single(repository.TextTemplatesForIntraoral);
        }

        [Fact]
        public void SnippetRepository_ACultureWithoutOwnTextsGetsTheNeutralOnes()
        {
            // fr-FR has no texts of its own, so resource fallback gives the two neutral ones.
            var repository = new SnippetRepository(CultureInfo.GetCultureInfo("fr-FR"));

            Assert.Equal(2, repository.TextTemplates.Count);
        }

        /// <summary>
        /// null maps to None, and the four right angles map to their values both ways.
        /// </summary>
        [Theory]
        [InlineData(null, SensorOrientation.None)]
        [InlineData(0, SensorOrientation.Orientation0Degree)]
        [InlineData(90, SensorOrientation.Orientation90Degree)]
        [InlineData(180, SensorOrientation.Orientation180Degree)]
        [InlineData(270, SensorOrientation.Orientation270Degree)]
        public void SensorOrientation_RoundTripsThroughTheStoredRotation(int? rotation, SensorOrientation orientation)
        {
            Assert.Equal(orientation, rotation.TransformSensorOrientation());
            Assert.Equal(rotation, orientation.TransformSensorOrientationBack());
        }

        [Fact]
        public void SensorOrientation_OtherAnglesAreRejected()
        {
            // Only 0, 90, 180 and 270 are accepted; 45 throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((int?)45).TransformSensorOrientation());
        }
    }
}
