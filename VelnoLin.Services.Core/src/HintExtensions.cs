using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.Core
{
    public static class HintExtensions
    {
        /// <summary>The messages of the hints of <paramref name="category"/>, in order.</summary>
        public static IEnumerable<string> GetMessagesOfType(this IEnumerable<Hint> hints, HintCategory category)
        {
            return (hints ?? Enumerable.Empty<Hint>()).Where(hint => hint.Category == category).Select(hint => hint.Message);
        }

        /// <summary>The messages of the hints of <paramref name="category"/> joined with <paramref name="separator"/>.</summary>
        public static string GetMessageOfType(this IEnumerable<Hint> hints, HintCategory category, string separator)
        {
            return string.Join(separator ?? string.Empty, hints.GetMessagesOfType(category));
        }
    }
}
