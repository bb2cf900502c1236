using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.IntegrationTesting
{
    /// <summary>
    /// Checks of state that must hold for the program to go on; a failed check throws an
    /// <see cref="AssertionException"/>, a passed one does nothing.
    /// </summary>
    public static class Assert
    {
        /// <summary>Throws when <paramref name="value"/> is null, with <paramref name="message"/> when given.</summary>
        public static void AssertNotNull(object value, string message = null)
        {
            if (value == null)
                throw new AssertionException(message ?? "Value must not be null.");
        }

        /// <summary>Throws when <paramref name="condition"/> is false, with <paramref name="message"/> when given.</summary>
        public static void AssertIsTrue(bool condition, string message = null)
        {
            if (!condition)
                throw new AssertionException(message ?? "Condition must be true.");
        }
    }
}
