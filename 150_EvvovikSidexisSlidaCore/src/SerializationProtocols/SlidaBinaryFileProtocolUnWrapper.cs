/*
 * Checks a byte-array token against the length stored in its first two bytes, then splits the
 * bytes after a four-byte header at zero bytes and passes each decoded piece, with its index, to a
 * new token's Populate. GetTokenType reads byte 2 of the same header. The newline flag changes
 * both the length check and which pieces are populated.
 */
using System;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.Exceptions;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;

namespace Evvovik.Sidexis.SlidaCore.SerializationProtocols
{
    public class SlidaBinaryFileProtocolUnWrapper : ISlidaProtocolUnWrapper<byte[]>
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// When false, the stored length counts a line ending that the array lacks, so
        /// Environment.NewLine.Length is subtracted before comparing; when true, the last split
        /// piece is skipped.
        /// </summary>
        private readonly bool _sourceContainsNewLineTermination;

        public SlidaBinaryFileProtocolUnWrapper(Encoding encoding, bool sourceContainsNewLineTermination)
        {
            _encoding = encoding;
            _sourceContainsNewLineTermination = sourceContainsNewLineTermination;
        }

        public TResult UnWrap<TResult>(byte[] source) where TResult : ISlidaToken, new()
        {
            var read = source.Length;
            // Example: a stored value of 30 with the flag false and a two-character newline gives
            // 28, so a 28-byte array passes and a 30-byte one throws.
            var specified = (GetLength(source) -
                             (_sourceContainsNewLineTermination ? 0 : Environment.NewLine.Length));

            if (read != specified)
                throw new SlidaInvalidDataException(
                    string.Format("The specified length in the Token is {0} but the real length is {1}",
                        specified, read));

            try
            {
                // Bytes 0 to 3 are the header, so splitting starts at index 4, with zero bytes
                // separating the fields.
                var fields =
                    source.Skip(4).ToArray()
                        .Split(new byte[] {0});

                // With the flag set, the piece after the last zero byte is never populated.
                var count = _sourceContainsNewLineTermination ? fields.Count - 1 : fields.Count;

                var resultingTokenInstance = new TResult();

                for (var i = 0; i < count; i++)
                {
                    resultingTokenInstance.Populate(i,
                        _encoding.GetString(fields[i],
                            0,
                            fields[i].Length));
                }

                return resultingTokenInstance;
            }
            catch (Exception ex)
            {
                // Failures from splitting, decoding or Populate surface with only their original
                // message; the length mismatch above is thrown outside this block and is not
                // rewrapped.
                throw new SlidaInvalidDataException(ex.Message);
            }
        }

        public byte[] GetTokenType(byte[] content)
        {
            if (content.Length < 4)
                throw new SlidaInvalidDataException(string.Format("The passed token content is too short {0}", content.Length));

            // Needs the full four-byte header, though only byte 2 is returned, as a one-element
            // array.
            return new ArraySegment<byte>(content, 2, 1).ToArray();
        }

        private static int GetLength(byte[] content)
        {
            if (content.Length < 2)
                throw new SlidaInvalidDataException(string.Format("The passed token content is too short {0}",
                    content.Length));

            // Reads the first two bytes as an unsigned 16-bit value in the machine's byte order,
            // so the stored length ranges from 0 to 65535.
            return BitConverter.ToUInt16(content, 0);
        }
    }
}
