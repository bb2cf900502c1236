using System.Linq;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Splits a classic take type code (2 to 4 characters) into its type, the first two characters
    /// (e.g. "XI" intraoral x-ray, "XP" panorama), and its regio, the rest (a tooth, a program number).
    /// </summary>
    public static class ClassicTakeTypeHelper
    {
        /// <summary>The first two characters; shorter codes come back as they are, null as null.</summary>
        public static string GetType(string takeType)
        {
            if (takeType == null)
                return null;
            return takeType.Length <= 2 ? takeType : takeType.Substring(0, 2);
        }

        /// <summary>What follows the type; empty when there is nothing, null for null.</summary>
        public static string GetRegio(string takeType)
        {
            if (takeType == null)
                return null;
            return takeType.Length <= 2 ? string.Empty : takeType.Substring(2);
        }

        /// <summary>True for the intraoral types ("XI" x-ray, "VI" video), whose regio names a tooth.</summary>
        public static bool IsToothType(string type)
        {
            return type == "XI" || type == "VI";
        }

        /// <summary>
        /// A type or regio part as stored: surrounding blanks and zero characters removed, letters in
        /// upper case; null when nothing (or only placeholders "*" / "?") is left.
        /// </summary>
        public static string SanitizeTakeTypePart(string part)
        {
            if (part == null)
                return null;
            var clean = new string(part.Where(c => c != '\0').ToArray()).Trim().ToUpperInvariant();
            if (clean.Length == 0 || clean.All(c => c == '*' || c == '?'))
                return null;
            return clean;
        }

        /// <summary>
        /// The tooth number (two digits, FDI) a tooth type's regio names, e.g. "36" for type "XI" and
        /// regio "36"; null for other types or a regio that is no tooth number.
        /// </summary>
        public static string TryGetToothNumberFromTakeTypeAndRegio(string type, string regio)
        {
            if (!IsToothType(type) || regio == null || regio.Length != 2 || !regio.All(char.IsDigit))
                return null;
            int quadrant = regio[0] - '0';
            int tooth = regio[1] - '0';
            if (quadrant < 1 || quadrant > 8 || tooth < 1 || tooth > (quadrant > 4 ? 5 : 8))
                return null;
            return regio;
        }
    }
}
