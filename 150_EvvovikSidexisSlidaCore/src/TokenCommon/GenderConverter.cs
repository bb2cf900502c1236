/*
 * Maps a gender letter to Sex after upper-casing it: M gives Male, W or F gives Female, and null,
 * empty or any other text gives Unknown.
 */
using VelnoLin.Tools;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class GenderConverter
    {
        public static Sex Convert(string genderString)
        {
            Sex result;
            if (string.IsNullOrEmpty(genderString))
            {
                result = Sex.Unknown;
            }
            else
            {
                // Only an exact single letter matches, so "m" gives Male but "Male" or "f " with a
                // trailing space gives Unknown.
                string text = genderString.ToUpper();
                if (text == "M")
                {
                    result = Sex.Male;
                }
                else if (text == "W")
                {
                    result = Sex.Female;
                }
                else if (text == "F")
                {
                    result = Sex.Female;
                }
                else
                {
                    result = Sex.Unknown;
                }
            }
            return result;
        }
    }
}
