using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Checks of double values that are to be stored (sizes, positions).
    /// </summary>
    public static class DoubleAssertionExtensions
    {
        /// <summary>
        /// Throws <see cref="OwsInvalidArgumentException"/> when the value is NaN.
        /// </summary>
        public static void AssertIsNotNaN(this double value)
        {
            if (double.IsNaN(value))
            {
                throw new OwsInvalidArgumentException("The value must be a number, not NaN.");
            }
        }
    }
}
