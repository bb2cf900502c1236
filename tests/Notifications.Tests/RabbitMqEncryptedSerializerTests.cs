using System;
using System.Security.Cryptography;
using System.Text;
using VelnoLin.Services.Notifications.Connector.RabbitMq.Encryption;
using Xunit;

namespace Notifications.Tests
{
    public class RabbitMqEncryptedSerializerTests
    {
        [Fact]
        public void MessageReadsBackWithItsKeyOnly()
        {
            var serializer = new RabbitMqEncryptedSerializer(TestCertificates.EncryptorA);
            var notification = new StudyChangedNotification { Text = "findings of patient 4711" };

            var bytes = serializer.MessageToBytes(typeof(StudyChangedNotification), notification);

            // The plain text must not show up when the bytes are decoded as UTF-8.
            Assert.DoesNotContain("patient 4711", Encoding.UTF8.GetString(bytes));
            var readBack = (StudyChangedNotification)serializer.BytesToMessage(typeof(StudyChangedNotification), bytes);
            Assert.Equal("findings of patient 4711", readBack.Text);

            var otherKey = new RabbitMqEncryptedSerializer(TestCertificates.EncryptorB);
            // Bytes written with EncryptorA cannot be read with EncryptorB. Any
            // CryptographicException subtype passes.
            Assert.ThrowsAny<CryptographicException>(() => otherKey.BytesToMessage(typeof(StudyChangedNotification), bytes));
        }
    }
}
