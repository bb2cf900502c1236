using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;

namespace Evvovik.Api.Planning.V5.Runtime.Media
{
    /// <summary>
    /// Custom exception that is thrown when an object is locked by another process.
    /// </summary>
    /// <remarks>
    /// You should catch this exception when attached media to a case which is already open.
    /// </remarks>
    public class ObjectLockedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectLockedException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ObjectLockedException(string message)
            : base(message)
        {
        }
    }
}
