/*
 * Frames strings on a stream as a 4-byte length in the platform's byte order, followed by that
 * many UTF-16 little-endian bytes. ReadString and WriteString mirror each other, so both ends must
 * use this class or the same layout.
 */
namespace SidexisLink {
    using System;
    using System.IO;
    using System.Text;

    public class StreamString {
        private readonly Stream _ioStream;

        private readonly UnicodeEncoding _streamEncoding;

        public StreamString(Stream ioStream) {
            this._ioStream = ioStream;
            this._streamEncoding = new UnicodeEncoding();
        }

        /// <summary>
        /// The length counts bytes, not characters. A negative length throws, and if the stream
        /// ends early, whatever arrived is decoded.
        /// </summary>
        public string ReadString() {
            var len = 0;

            var buffer = new byte[4];
            this._ioStream.Read(buffer, 0, 4);
            len = BitConverter.ToInt32(buffer, 0);

            if (len < 0) {
                throw new InvalidDataException("Invalid string length: " + len);
            }

            using (var received = new MemoryStream()) {
                // Chunks are capped at 4096 bytes, so a large declared length does not allocate
                // one huge buffer up front. A length of zero yields an empty string.
                var chunk = new byte[Math.Min(len, 4096)];
                var remaining = len;
                while (remaining > 0) {
                    var read = this._ioStream.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                    if (read <= 0) {
                        break;
                    }

                    received.Write(chunk, 0, read);
                    remaining -= read;
                }

                return this._streamEncoding.GetString(received.ToArray());
            }
        }

        public int WriteString(string outString) {
            var outBuffer = this._streamEncoding.GetBytes(outString);
            var len = outBuffer.Length;

            this._ioStream.Write(BitConverter.GetBytes(len), 0, 4);
            this._ioStream.Write(outBuffer, 0, len);
            this._ioStream.Flush();

            // Returns the bytes written, including the prefix: "ab" gives 4 + 4 = 8.
            return outBuffer.Length + 4;
        }
    }
}
