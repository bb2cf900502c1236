using System.Collections.Generic;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using System.Linq;
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.Exceptions;

namespace Evvovik.Sidexis.SlidaCore.SerializationProtocols
{
    /// <summary>
    /// This class wraps a <see cref="ISlidaToken"/> into a byte[] by using the old slida file binary protocol.
    /// </summary>
    public partial class SlidaBinaryFileProtocolWrapper : ISlidaProtocolWrapper<byte[]>
    {
        private readonly Encoding _encoding;
        private static readonly byte[] _delimiterBytes;

        static SlidaBinaryFileProtocolWrapper()
        {
            _delimiterBytes = new byte[1];
        }
        
        #region IDataProtocolWrapper<byte[]> Members

        /// <summary>
        /// Wraps a token into its own slida binary serialization protocol
        /// </summary>
        /// <param name="token">The token to wrap</param>
        /// <returns>The wrapped output</returns>
        /// <exception cref="System.ArgumentNullException">if token is null</exception>
        public byte[] Wrap(ISlidaToken token)
        {
            if (token is null)
                throw new ArgumentNullException(nameof(token));

            // The first pass uses the full content. Shortening is only tried when the record is
            // too long.
            return Wrap(token, false);
        }

        private byte[] Wrap(ISlidaToken token, bool reEntrance, List<byte[]> limitedContentBytes = null)
        {
            var output = new List<byte>();

            byte[] typeBytes = this._encoding.GetBytes(token.TokenType.ToString());
            output.AddRange(typeBytes);
            output.AddRange(_delimiterBytes);

            // Convert to list to avoid multiple enumeration of expensive: GetContent
            var contentBytes = limitedContentBytes ?? token.GetContentAsList().Select(x => this._encoding.GetBytes(x ?? string.Empty)).ToList();

            // A null entry writes only the delimiter, so a removed field leaves an empty field and
            // keeps later fields at their index.
            output.AddRange(contentBytes.SelectMany(v => v == null ? _delimiterBytes : v.Concat(_delimiterBytes)));
            output.AddRange(this._encoding.GetBytes(Environment.NewLine));

            // Calculate the cumulative size of the entire token contents
            // Header (2 byte) + token type name (~21-24 byte) + cached (calc, at least 1 delim usually) + delim (1 byte)
            int calculatedLength = output.Count() + 2;
            if(calculatedLength > ushort.MaxValue)
            {
                // Content passed in again has already been cut to fit, so a second overflow means
                // the limit cannot be met.
                if (reEntrance)
                {
                    // Wrap method re-entered with already limited contents, invalid protocol
                    throw new Exception(string.Format("Unable to wrap token '{0}'. Wrap method reentered!", token));
                }

                return LimitSerializedBytesIfPossible(token, contentBytes, calculatedLength);
            }

            // The length is written by BitConverter, so its byte order is the machine's own byte
            // order.
            var serializedSize = BitConverter.GetBytes((UInt16)calculatedLength);
            output.InsertRange(0, serializedSize);

            return output.ToArray();
        }

        private byte[] LimitSerializedBytesIfPossible(ISlidaToken token, List<byte[]> contentBytes, int calculatedLength)
        {
            if (calculatedLength <= ushort.MaxValue)
            {
                return Wrap(token, true, contentBytes);
            }

            var okTokenContents = contentBytes.Select((v, i) => new
            {
                Index = i,
                Value = v,
                Length = v == null ? 0 : v.Length,
            })
            .Where(x => x.Length > 0 && token.LessImportantFieldIndexes.Contains(x.Index))
            .ToList();

            // Bytes past the 65535 limit; fields are shortened or removed in index order until
            // this reaches zero, and only fields listed in LessImportantFieldIndexes with a length
            // above zero are touched.
            int overheadToRemove = calculatedLength - ushort.MaxValue;
            foreach (var tokenContent in okTokenContents)
            {
                if(tokenContent.Length >= overheadToRemove)
                {
                    // Keeps the leading bytes. Example: a 500 byte field with 120 bytes over the
                    // limit keeps its first 380 bytes.
                    contentBytes[tokenContent.Index] = tokenContent.Value.Take(tokenContent.Length - overheadToRemove).ToArray();
                    overheadToRemove = 0;

                    break;
                }
                else
                {
                    // A null field still writes its delimiter in Wrap, so only the field's own
                    // bytes are saved and the field positions stay the same.
                    contentBytes[tokenContent.Index] = null;
                    overheadToRemove -= tokenContent.Length;
                }
            }

            // The less important fields were not enough to fit the limit, so the token cannot be
            // sent.
            if (overheadToRemove != 0)
            {
                throw new SlidaInvalidDataException(string.Format("The passed token '{0}' exceeds the max protocol size: '{1}'. Token is '{2}' byte(s) too long.", token, ushort.MaxValue, overheadToRemove));
            }

            return Wrap(token, true, contentBytes);
        }
        #endregion
    }
}
