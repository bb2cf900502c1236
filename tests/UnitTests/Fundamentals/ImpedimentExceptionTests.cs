using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using VelnoLin.Fundamentals.Contracts;
using Xunit;

namespace UnitTests.Fundamentals
{
    public class ImpedimentExceptionTests
    {
        [Fact]
        public void ImpedimentsSurviveSerializationInOrder()
        {
            // The repeated "no GPU" is deliberate: the round trip must keep duplicates and their
            // order.
            var exception = new ImpedimentException("blocked", new Impediment("no GPU"), new Impediment("no disk"), new Impediment("no GPU"));

            var formatter = new BinaryFormatter();
            ImpedimentException copy;
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, exception);
                // Rewind so deserialization reads from the start of what was just written.
                stream.Position = 0;
                copy = (ImpedimentException)formatter.Deserialize(stream);
            }

            Assert.Equal("blocked", copy.Message);
            Assert.Equal(new[] { "no GPU", "no disk", "no GPU" }, copy.Impediments.Select(i => i.Identifier));
        }
    }
}
