/*
 * Lends one fixed-size byte array to at most one SharedBufferStream at a time: a stream claims it
 * before filling it and releases it when done, and any claim made before that release throws.
 */
using System;

namespace Evvovik.MediaImExport.GenericImExport.Import
{
    public class BufferHolder
    {
        private readonly byte[] _buffer;
        private SharedBufferStream _currentUser;

        public BufferHolder(int bufferSize)
        {
            _buffer = new byte[bufferSize];
        }

        internal byte[] ClaimBuffer(SharedBufferStream user)
        {
            if (_currentUser != null)
            {
                throw new InvalidOperationException("Buffer is claimed by different user.");
            }

            _currentUser = user;
            return _buffer;
        }

        /// <summary>
        /// Releasing when nothing is claimed does nothing, while a release by any stream other than
        /// the current claimant throws.
        /// </summary>
        internal void ReleaseBuffer(SharedBufferStream user)
        {
            if (_currentUser != null)
            {
                if (_currentUser != user)
                {
                    throw new InvalidOperationException("Buffer is claimed by different user.");
                }

                _currentUser = null;
            }
        }
    }
}
