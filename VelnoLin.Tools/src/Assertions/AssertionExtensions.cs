using System;

namespace VelnoLin.Tools.Assertions
{
    /// <summary>
    /// Argument checks written on the value itself.
    /// </summary>
    public static class AssertionExtensions
    {
        /// <summary>Throws <see cref="ArgumentNullException"/> naming <paramref name="paramName"/> when <paramref name="value"/> is null.</summary>
        public static void AssertNotNull(this object value, string paramName)
        {
            ArgumentAssert.NotNull(value, paramName);
        }
    }
}
