using System;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Throws exceptions on conditions, so callers need no if-throw blocks.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Throws the exception that <paramref name="createException"/> makes when <paramref name="value"/>
        /// holds text other than white space (for example an error message); does nothing otherwise.
        /// </summary>
        public static void ThrowExceptionIfNotNullOrWhitespace<TException>(string value, Func<TException> createException)
            where TException : Exception
        {
            if (createException == null)
            {
                throw new ArgumentNullException(nameof(createException));
            }

            if (!string.IsNullOrWhiteSpace(value))
            {
                throw createException();
            }
        }
    }
}
