using System;
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Fundamentals.Cryptography.Types;
using Xunit;

namespace Services.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void EncryptedMessageDecryptsWithItsTagOnly()
        {
            // The first argument is the tag. Only the same tag must give back the text.
            var cipherText = EncryptionHelper.Encrypt("workstation-17", "a message for the server");

            Assert.NotEqual("a message for the server", cipherText);
            Assert.Equal("a message for the server", DecryptionHelper.Decrypt("workstation-17", cipherText));

            // A wrong tag may either throw DecryptionProcessException or yield some other text;
            // both count as not decrypting.
            string otherResult;
            try
            {
                otherResult = DecryptionHelper.Decrypt("workstation-18", cipherText);
            }
            catch (DecryptionProcessException)
            {
                otherResult = null;
            }

            Assert.NotEqual("a message for the server", otherResult);
        }

        [Fact]
        public void ScrambledMessageStillCarriesTheTag()
        {
            var cipherText = EncryptionHelper.EncryptWithScrambledPlainText("user01", "0123456789");

            var plainText = DecryptionHelper.Decrypt("user01", cipherText);

            // The tag is inserted whole among the two-character pieces of the scrambled text.
            Assert.Contains("user01", plainText);
            // Nothing is lost or added besides the tag: 6 tag characters + 10 text characters =
            // 16.
            Assert.Equal("user01".Length + "0123456789".Length, plainText.Length);
        }

        [Fact]
        public void DecryptionRejectsMissingParameters()
        {
            // An empty tag is a parameter error. Input that is not base64 fails during processing,
            // which is a different exception type.
            Assert.Throws<DecryptionParameterException>(() => DecryptionHelper.Decrypt("", "abc"));
            Assert.Throws<DecryptionProcessException>(() => DecryptionHelper.Decrypt("tag", "not base64!"));
        }
    }
}
