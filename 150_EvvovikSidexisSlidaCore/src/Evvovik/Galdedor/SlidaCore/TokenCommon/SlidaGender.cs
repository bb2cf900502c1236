/*
 * Gender values; Unknown is 0 and so is the enum's default.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public enum SlidaGender
    {
        Unknown,
        Male,
        Female
    }
}
