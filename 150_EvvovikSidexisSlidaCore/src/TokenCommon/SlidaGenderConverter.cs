using VelnoLin.Tools;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    /// <summary>
    /// Maps the VelnoLin Sex value onto the letters used in tokens.
    /// </summary>
    public abstract class SlidaGenderConverter
    {
        public static string ConvertToSlidaString(Sex sex)
        {
            if (sex == Sex.Male)
            {
                return ConvertToString(SlidaGender.Male);
            }

            if (sex == Sex.Female)
            {
                return ConvertToString(SlidaGender.Female);
            }

            // Any value other than Male or Female, including undefined enum values, becomes "?".
            return ConvertToString(SlidaGender.Unknown);
        }

        /// <summary>
        /// Convert the enumeration slida gender to a string
        /// </summary>
        public static string ConvertToString(SlidaGender slidaGender)
        {
            // Female gives "F", Male gives "M" and everything else gives "?".
            string result;
            if (slidaGender == SlidaGender.Female)
            {
                result = "F";
            }
            else if (slidaGender == SlidaGender.Male)
            {
                result = "M";
            }
            else
            {
                result = "?";
            }

            return result;
        }
    }
}
