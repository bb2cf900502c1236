using Evvovik.Import.Resources;
using Xunit;
using Texts = Evvovik.Import.Resources.Properties.Resources;

namespace UnitTests.Resources
{
    public class ImportResourcesTests
    {
        [Fact]
        public void DesignerPropertyAndSharedManagerReadTheSameEmbeddedString()
        {
            var text = Texts.AcknowledgeDuplicateState;

            Assert.False(string.IsNullOrEmpty(text));
            // nameof ties the lookup key to the property name, so both paths must read the same
            // resource entry.
            Assert.Equal(text, Manager.Instance.GetString(nameof(Texts.AcknowledgeDuplicateState)));
        }
    }
}
