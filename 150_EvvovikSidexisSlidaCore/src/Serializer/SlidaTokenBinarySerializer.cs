/*
 * Offers one entry point for turning tokens into byte arrays and back. Serialization goes through
 * a wrapper, while deserialization and type lookup go through an unwrapper, both built in the
 * constructor with the same encoding. The encoding is kept as well, so the type byte returned by
 * the unwrapper is decoded with it.
 */
using System;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Serializer;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.SerializationProtocols;

namespace Evvovik.Sidexis.SlidaCore.Serializer
{
    public class SlidaTokenBinarySerializer : ISlidaTokenSerializer<byte[]>
    {
        private readonly Encoding _encoding;
        private readonly SlidaBinarySerializationContext _binarySerializationContext;
        private readonly SlidaBinaryDeSerializationContext _binaryDeSerializationContext;

        /// <summary>
        /// The newline flag defaults to true and reaches only the unwrapper, so it affects
        /// deserialization but not serialization.
        /// </summary>
        public SlidaTokenBinarySerializer(Encoding encoding, bool sourceContainsNewLineTermination = true)
        {
            if (encoding == null)
                throw new ArgumentNullException("encoding");

            _encoding = encoding;
            _binarySerializationContext = new SlidaBinarySerializationContext(
                new SlidaBinaryFileProtocolWrapper(encoding));

            _binaryDeSerializationContext = new SlidaBinaryDeSerializationContext(
                new SlidaBinaryFileProtocolUnWrapper(encoding, sourceContainsNewLineTermination));
        }

        public byte[] Serialize(ISlidaToken token)
        {
            if (token == null)
                throw new ArgumentNullException("token");

            return _binarySerializationContext.PropocolWrapper.Wrap(token);
        }

        public T Deserialize<T>(byte[] source) where T : ISlidaToken, new()
        {
            if (source == null)
                throw new ArgumentNullException("source");

            return _binaryDeSerializationContext.ProptocolUnWrapper.UnWrap<T>(source);
        }

        public TokenType GetTokenType(byte[] content)
        {
            // The unwrapper requires at least four bytes and returns the single byte at offset 2,
            // which is decoded here into the type name.
            var tokenTypeBytes = _binaryDeSerializationContext.ProptocolUnWrapper.GetTokenType(content);

            return new TokenType(_encoding.GetString(tokenTypeBytes));
        }
    }
}
