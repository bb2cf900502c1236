/*
 * Returns true only when the password exactly matches one of two fixed strings, compared ordinally
 * and case-sensitively; null and any other value give false.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    public static class HistoricalPasswordsIdentifier
    {
        public static bool IsWellKnownStandardPassword(string password)
        {
            if (password == "<HISTORICAL_STANDARD_PASSWORD_1>" ||
                password == "<HISTORICAL_STANDARD_PASSWORD_2>")
                return true;
            return false;
        }
    }
}
