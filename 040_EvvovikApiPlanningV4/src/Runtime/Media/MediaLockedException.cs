/*
 * Plain exception type with a message-only constructor.
 */
using System;

namespace Evvovik.Api.Planning.V4.Runtime.Media
{
    public class MediaLockedException : Exception
    {
        public MediaLockedException(string message) : base(message)
        {
        }
    }
}
