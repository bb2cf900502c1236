/*
 * Registry key paths for localization settings, one under the machine hive and one under the
 * current user hive.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class Constants
    {
        public const string SETUP_SOFTWARE_LOCALIZATION_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Evvovik\SIDEXIS4\Localize";
        public const string USER_SOFTWARE_LOCALIZATION_KEY = @"HKEY_CURRENT_USER\SOFTWARE\Evvovik\SIDEXIS4\Localize";
    }
}
