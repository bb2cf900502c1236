/*
 * Holds one test's buffer key and byte count and turns them into display strings. The key becomes
 * its text without leading underscores, and the size gets short or long unit suffixes from
 * SizePostfixGenerator.
 */
using System;

namespace Evvovik.SystemHealth.Common
{
    public class TestConfiguration
    {
        private BufferKey _bufferKey;
        private int _numberOfBytes;

        public BufferKey BufferKey
        {
            get
            {
                return _bufferKey;
            }

            set
            {
                _bufferKey = value;
            }
        }

        public string KeyString
        {
            get
            {
                // Only leading underscores are removed; underscores in the middle or at the end
                // stay.
                return this.BufferKey.ToString().TrimStart('_');
            }
        }

        public int NumberOfBytes
        {
            get
            {
                return _numberOfBytes;
            }

            set
            {
                _numberOfBytes = value;
            }
        }

        public string BytesWithShortPostfix
        {
            get
            {
                return NumberOfBytes.ToStringWithShortPostfix();
            }
        }
        public string BytesWithLongPostfix
        {
            get
            {
                // For example, 1000 bytes reads "1 kilobyte" here and "1kb" from
                // BytesWithShortPostfix.
                return NumberOfBytes.ToStringWithLongPostfix();
            }
        }
    }
}
