using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Extensions
{
    /// <summary>
    /// The log text of a service response's hints.
    /// </summary>
    public static class LogMessageExtensions
    {
        /// <summary>
        /// The hints' messages joined with <paramref name="separator"/> ("A, B").
        /// </summary>
        public static string ToLogMessageInternal(this IEnumerable<Hint> hints, string separator)
        {
            return string.Join(separator ?? string.Empty, (hints ?? Enumerable.Empty<Hint>()).Select(hint => hint.Message));
        }
    }
}
