using System;

namespace VelnoLin.Tools.Assertions
{
    /// <summary>
    /// Argument checks; a failed check throws the <see cref="ArgumentException"/> kind its name says.
    /// </summary>
    public static class ArgumentAssert
    {
        /// <summary>Throws <see cref="ArgumentException"/> when <paramref name="value"/> is <see cref="Guid.Empty"/>.</summary>
        public static void NotEmptyGuid(Guid value, string paramName)
        {
            if (value == Guid.Empty)
            {
                throw new ArgumentException("The guid must not be empty.", paramName);
            }
        }

        /// <summary>Throws <see cref="ArgumentNullException"/> when <paramref name="value"/> is null.</summary>
        public static void NotNull(object value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Throws <see cref="ArgumentOutOfRangeException"/> carrying <paramref name="actualValue"/> when
        /// <paramref name="isInRange"/> is false.
        /// </summary>
        public static void InRange(bool isInRange, object actualValue, string paramName, string message)
        {
            if (!isInRange)
            {
                throw new ArgumentOutOfRangeException(paramName, actualValue, message);
            }
        }
    }
}
