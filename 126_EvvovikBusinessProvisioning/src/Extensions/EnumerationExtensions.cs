using System.Linq;

namespace Evvovik.Business.Provisioning
{
    public static class EnumerationExtensions
    {
        /// <summary>Whether <paramref name="value"/> is one of <paramref name="values"/>.</summary>
        public static bool In<T>(this T value, params T[] values) => values.Contains(value);
    }
}
