using Newtonsoft.Json;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Cryptography.Signature;
using System;
using System.IO;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace VelnoLin.Fundamentals.Security.Common.IdentityKey
{
    /// <summary>
    /// Serializes an identity key.
    /// </summary>
    public abstract class IdentityKeyEncoder
    {
        /// <summary>
        /// Serialized an <see cref="IdentityKey"/> and a signature of the data using the <paramref name="issuerCertificate"/> certificate.
        /// </summary>
        /// <remarks>
        /// An <see cref="IdentityKey"/> is serialized as a JSON string, deflate-compressed, concatenated with a signature of the compressed data and the signing certificate.
        /// </remarks>
        /// <param name="identityKey">The identity key to serialize.</param>
        /// <param name="issuerCertificate">The certificate which will sign the binary data.</param>
        /// <returns>A compressed binary with the identity key JSON encoded and a signature of the compressed data.</returns>
        public static byte[] Encode(IdentityKey identityKey, X509Certificate2 issuerCertificate)
        {
            // The key is serialized as UTF-8 JSON, and Decode reads it back with the same
            // encoding, so the two must change together.
            var jsonData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(identityKey));
            var compressedIdentityKey = Compress(jsonData);
            // The signature covers the compressed bytes rather than the JSON, so Decode can check
            // it before it decompresses anything.
            var dataSignature = DataSignatureHandler.ComputeSignature(issuerCertificate, compressedIdentityKey);

            using (var compressedStream = new MemoryStream()) 
            { 
                // The order of the blocks is the wire format: key, then signature, then
                // certificate. Decode reads them back in exactly this order.
                WriteBlock(compressedStream, compressedIdentityKey);
                WriteBlock(compressedStream, dataSignature);
                // Only the public certificate is exported, so the encoded key never carries a
                // private key.
                WriteBlock(compressedStream, issuerCertificate.Export(X509ContentType.Cert));

                return compressedStream.ToArray();
            }
        }
        
        /// <summary>
        /// Decodes an identity key serialized by <see cref="Encode"/>.
        /// </summary>
        /// <param name="rawData">A compressed binary with the identity key JSON encoded and a signature of the compressed data.</param>
        /// <param name="pinnedCertificates">Certificates that have been pinned in the application.</param>
        /// <param name="validateCertificate">Whether to validate the certificate</param>
        /// <returns>An <see cref="IdentityKey"/> decoded from <paramref name="rawData"/>.</returns>
        /// <exception cref="AuthenticationException">The certificate <paramref name="rawData"/>'s signature does not match its public key.</exception>
        /// <exception cref="InvalidDataException">The decompressed data is not a valid <see cref="IdentityKey"/>.</exception>
        public static (IdentityKey, string) Decode(byte[] rawData, X509Certificate2[] pinnedCertificates, bool validateCertificate = true)
        {
            using var memoryStream = new MemoryStream(rawData);
            // The key block always comes first. When validation is off, the signature and
            // certificate blocks are never read, and the thumbprint comes back null.
            var compressedIdentityKey = ReadBlock(memoryStream);

            X509Certificate2 signatureCertificate = null;
            if (validateCertificate)
            {
                var signature = ReadBlock(memoryStream);
                var certificateData = ReadBlock(memoryStream);

                signatureCertificate = new X509Certificate2(certificateData);

                // Pinning is checked only when pinned certificates are supplied. The signature is
                // always checked, and a failure of either one throws.
                if ((pinnedCertificates is not null && !CertificateValidator.IsCertificateValid(signatureCertificate, pinnedCertificates)) || !DataSignatureHandler.CheckSignature(signatureCertificate, compressedIdentityKey, signature))
                    throw new AuthenticationException("Certificate validation failed.");
            }

            var decompressedJsonIdentityKey = Decompress(compressedIdentityKey);
            // A payload of JSON "null" deserializes to a null key rather than throwing.
            return (JsonConvert.DeserializeObject<IdentityKey>(Encoding.UTF8.GetString(decompressedJsonIdentityKey)), signatureCertificate?.Thumbprint);
        }

        private static byte[] ReadBlock(Stream stream)
        {
            // The length prefix is capped at 4 MiB so a crafted header cannot force a huge
            // allocation.
            const int maxlen = 1024 * 1024 * 4; // 4 MiB limit.
            using var br = new BinaryReader(stream, Encoding.Default, true);
            // The prefix is a little-endian Int32. A negative value passes the cap and then makes
            // ReadBytes throw.
            int length = br.ReadInt32();
            if (length > maxlen)
                throw new InvalidDataException("Content block size exceeds the limit.");
            // ReadBytes returns fewer bytes at end of stream, so a truncated block comes back
            // short instead of throwing.
            return br.ReadBytes(length);
        }

        private static void WriteBlock(Stream stream, byte[] data)
        {
            // This is the same cap as ReadBytes, so any block that is written can also be read
            // back.
            const int maxlen = 1024 * 1024 * 4; // 4 MiB limit.
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (data.Length > maxlen)
                throw new ArgumentException("Data size exceeds the limit.", nameof(data));
            // The writer is left open so several blocks can be appended to one stream.
            using var bw = new BinaryWriter(stream, Encoding.Default, true);
            bw.Write(data.Length);
            bw.Write(data);
        }

        private static byte[] Compress(byte[] data)
        {
            using var compressedStream = new MemoryStream();
            // The deflate stream must be disposed before ToArray, or its final compressed bytes
            // are never flushed.
            using (var deflateStream = new System.IO.Compression.DeflateStream(compressedStream, System.IO.Compression.CompressionLevel.Optimal))
            {
                deflateStream.Write(data, 0, data.Length);
            }
            return compressedStream.ToArray();
        }

        private static byte[] Decompress(byte[] data)
        {
            using var compressedStream = new MemoryStream(data);
            // Attention! Don't remove the using statements otherwise it can happen, that
            // the stream cannot be read properly which can lead to unexpected behavior.
            using var outStream = new MemoryStream();
            // The deflate stream reads to the end of the input, so all decompressed data is in
            // outStream before ToArray.
            using (var deflateStream = new System.IO.Compression.DeflateStream(compressedStream, System.IO.Compression.CompressionMode.Decompress))
            {
                deflateStream.CopyTo(outStream);
            }
            return outStream.ToArray();
        }
    }
}
