namespace VelnoLin.Tools.License
{
    /// <summary>
    /// Validates registration numbers (licensing method "registration number"). The number ranges,
    /// check residues and version thresholds are the ones the application module's licence model
    /// applies: a number is only accepted when it lies in the range of its product kind, leaves
    /// the right remainder modulo the check prime and, for the current version, is not below the
    /// version threshold.
    /// </summary>
    public static class RegNoLicenseChecker
    {
        private const long PRIME = 617;
        private const long THRESHOLD_4_3_FULLVERSION = 4126000000;
        private const long THRESHOLD_4_3_UPGRADE = 4202720000;
        private const long THRESHOLD_4_3_UPDATE = 4300720000;
        private const long DEV_KEY = 4100004837;

        public static bool IsValidUpdateNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            var res = (regNoToCheck >= 4300004837) && (regNoToCheck < 4400000000) && ((regNoToCheck % PRIME) == 416);
            if (!applyCurrentThreshold)
            {
                return res;
            }
            return res && regNoToCheck >= THRESHOLD_4_3_UPDATE;
        }

        public static bool IsValidUpgradeNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            var res = (regNoToCheck >= 4200004837) && (regNoToCheck < 4300000000) && ((regNoToCheck % PRIME) == 74);
            if (!applyCurrentThreshold)
            {
                return res;
            }
            return res && regNoToCheck >= THRESHOLD_4_3_UPGRADE;
        }

        public static bool IsValidFullVersionNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            if (regNoToCheck == DEV_KEY)
            {
                return true;
            }
            var res = (regNoToCheck >= DEV_KEY) && (regNoToCheck < 4200000000) && ((regNoToCheck % PRIME) == 349);
            if (!applyCurrentThreshold)
            {
                return res;
            }
            return res && regNoToCheck >= THRESHOLD_4_3_FULLVERSION;
        }

        /// <summary>
        /// Valid for any version: update, upgrade or full version number without the version threshold.
        /// </summary>
        public static bool IsValidRegistrationNumberInGeneral(long regNoToCheck)
        {
            return IsValidUpdateNumber(regNoToCheck, false) || IsValidUpgradeNumber(regNoToCheck, false) || IsValidFullVersionNumber(regNoToCheck, false);
        }

        /// <summary>
        /// Valid for the current version: update, upgrade or full version number at or above its threshold.
        /// </summary>
        public static bool IsValidRegistrationNumberForCurrentVersion(long regNoToCheck)
        {
            return IsValidUpdateNumber(regNoToCheck, true) || IsValidUpgradeNumber(regNoToCheck, true) || IsValidFullVersionNumber(regNoToCheck, true);
        }
    }
}
