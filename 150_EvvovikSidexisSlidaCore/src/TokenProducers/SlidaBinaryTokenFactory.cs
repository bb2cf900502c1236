/*
 * Maps a raw token byte array to a typed SLIDA token. The serializer reads the token type from the
 * bytes, a lookup table picks the matching deserializer, and the bytes are deserialized into that
 * class. Types with no entry in the table produce an UnknownToken carrying the bytes and a message
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Serializer;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.TokenProducers
{
    public class SlidaBinaryTokenFactory : ISlidaTokenFactory<Byte[]>
    {
        private readonly SlidaTokenBinarySerializer _serializer;
        private readonly Dictionary<TokenType, Func<byte[], ISlidaToken>> _tokenTypeMap;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SlidaBinaryTokenFactory" /> class.
        /// </summary>
        /// <param name="encoding">The encoding.</param>
        /// <param name="containsNewLinebytes">Ob die Tokenbigildungsanweisungen auch Neuezeilenzeichen enthalten sollen.</param>
        /// <exception cref="System.ArgumentNullException">encoding</exception>
        public SlidaBinaryTokenFactory(Encoding encoding, bool containsNewLinebytes)
        {
            // The encoding and newline flag are passed straight to the serializer, which does both
            // type detection and deserialization.
            if (encoding == null)
                throw new ArgumentNullException(nameof(encoding));
            _serializer = new SlidaTokenBinarySerializer(encoding, containsNewLinebytes);
            // Each of the eight supported token types maps to its creator; a token type without an
            // entry here comes back as UnknownToken.
            _tokenTypeMap = new Dictionary<TokenType, Func<byte[], ISlidaToken>>
            {
                {AToken.ATokenType, ATokenCreator},
                {IToken.ITokenType, ITokenCreator},
                {MToken.MTokenType, MTokenCreator},
                {NToken.NTokenType, NTokenCreator},
                {SToken.STokenType, STokenCreator},
                {TToken.TTokenType, TTokenCreator},
                {UToken.UTokenType, UTokenCreator},
                {XToken.XTokenType, XTokenCreator}
            };
        }

        /// <summary>
        /// Produces a Token from byte[] array.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>
        /// ISlidaToken.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">content</exception>
        public ISlidaToken ProduceToken(Byte[] content)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            var tokenType = _serializer.GetTokenType(content);
            // The lookup matches with TokenType.Equals rather than the dictionary's key hashing,
            // and gives null when no key matches.
            var function = _tokenTypeMap.Where(x => x.Key.Equals(tokenType)).Select(x => x.Value).FirstOrDefault();
            if (function != null)
                return function(content);
            // Exceptions from GetTokenType or a deserializer are not caught here and reach the
            // caller.
            return new UnknownToken(content, string.Format("No fitting token deserializer found for token type: {0}",
                tokenType));
        }

        /// <summary>
        /// Each creator deserializes into one concrete type, widened to ISlidaToken so all of them
        /// fit the table's delegate type.
        /// </summary>
        private ISlidaToken ATokenCreator(byte[] x) => _serializer.Deserialize<AToken>(x);

        private ISlidaToken ITokenCreator(byte[] x) => _serializer.Deserialize<IToken>(x);

        private ISlidaToken MTokenCreator(byte[] x) => _serializer.Deserialize<MToken>(x);

        private ISlidaToken NTokenCreator(byte[] x) => _serializer.Deserialize<NToken>(x);

        private ISlidaToken STokenCreator(byte[] x) => _serializer.Deserialize<SToken>(x);

        private ISlidaToken TTokenCreator(byte[] x) => _serializer.Deserialize<TToken>(x);

        private ISlidaToken UTokenCreator(byte[] x) => _serializer.Deserialize<UToken>(x);

        private ISlidaToken XTokenCreator(byte[] x) => _serializer.Deserialize<XToken>(x);
    }
}
