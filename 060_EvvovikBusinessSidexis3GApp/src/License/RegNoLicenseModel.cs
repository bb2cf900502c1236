/*
 * Validates numeric registration numbers against fixed ranges and remainder rules, and decides a
 * product type from the process's REST role, the stored number and whether an XG migration was
 * required. The stored RegistrationInfo is loaded from global configuration in the constructor and
 * reloaded whenever a LicenseInfoUpdatedNotification arrives. SaveRegistrationNumber persists a
 * number that passes the checks and then sends that same notification. CheckAccess and
 * RegistrationRequired both rely on one family of range checks, where a flag raises each family's
 * lower bound to a current-version threshold.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Sidexis.Business.Common.Contracts.Installation;

namespace Evvovik.Business.Sidexis3GApp.License
{
    public class RegNoLicenseModel : IRegNoLicenseModel
    {
        /// <summary>
        /// Shared modulus: each number family demands its own fixed remainder modulo this value.
        /// </summary>
        private const long PRIME = 617;
        /// <summary>
        /// These three thresholds apply only when applyCurrentThreshold is true; a number inside
        /// its family's range but below the threshold passes only the general check.
        /// </summary>
        private const long THRESHOLD_4_3_FULLVERSION = 4126000000;
        private const long THRESHOLD_4_3_UPGRADE = 4202720000;
        private const long THRESHOLD_4_3_UPDATE = 4300720000;
        /// <summary>
        /// Accepted as a full-version number before any remainder or threshold test, and also
        /// serves as the lower bound of the full-version range.
        /// </summary>
        private const long DEV_KEY = 4100004837;
        private readonly IInstallationInfoProvider _installationInfoProvider;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly ILogger _logger;
        private INotificationSender _notificationSender;
        /// <summary>
        /// Replaced wholesale by every load, so a later reload can set it back to null; the
        /// constructor only guards its own initial load.
        /// </summary>
        private RegistrationInfo _registrationInfo;

        public RegNoLicenseModel(IInstallationInfoProvider installationInfoProvider, INotificationSender notificationSender, INotificationReceiver notificationReceiver, IOwsCategorizedConfiguration owsConfiguration, ILoggerService loggerService)
        {
            Assertion.NotNull(owsConfiguration, () => owsConfiguration);

            _installationInfoProvider = installationInfoProvider;
            _owsConfiguration = owsConfiguration;            
            _notificationSender = notificationSender;
            _logger = _logger = loggerService.GetLogger(GetType());

            // Keeps the cached number in step with stored configuration after any license update
            // notification.
            notificationReceiver.RegisterFor<LicenseInfoUpdatedNotification>(f =>
            {
                LoadRegistrationInfo();
            });
            LoadRegistrationInfo();
            // An empty RegistrationInfo has RegistrationNumber 0, which fits no family's range, so
            // a network client will then need to register.
            if (_registrationInfo == null)
            {
                _registrationInfo = new RegistrationInfo();
            }
        }

        /// <summary>
        /// The product type comes from the stored number, not from regNoToCheck. Viewer accepts
        /// anything, Update accepts any family at current thresholds, Upgrade accepts upgrade or
        /// full-version numbers, and FullVersion accepts only full-version numbers.
        /// </summary>
        public bool CheckAccess(long regNoToCheck)
        {
            var isValidRegistration = false;
            // Uses the threshold-free general check on the stored number, unlike
            // DetermineProductType, which needs an update number at or above THRESHOLD_4_3_UPDATE
            // to return Update.
            switch (DetermineProductTypeForNewRegistration())
            {
                case ProductType.Viewer:
                    isValidRegistration = true;
                    break;
                case ProductType.Update:
                    isValidRegistration = IsValidRegistrationNumberForCurrentVersion(regNoToCheck);
                    break;
                case ProductType.Upgrade:
                    isValidRegistration = IsValidUpgradeNumber(regNoToCheck, true) || IsValidFullVersionNumber(regNoToCheck, true);
                    break;
                case ProductType.FullVersion:
                    isValidRegistration = IsValidFullVersionNumber(regNoToCheck, true);
                    break;
            }

            return isValidRegistration;
        }

        /// <summary>
        /// Non-clients are always Viewer. Otherwise the result is Update for a current update
        /// number, Upgrade after an XG migration, and FullVersion in every other case.
        /// </summary>
        public ProductType DetermineProductType()
        {
            if (IsNetworkClient())
            {
                if (IsValidUpdateNumber(_registrationInfo.RegistrationNumber, true))
                {
                    _logger.Debug("RegNoLicenseModel::DetermineProductType: Found a general valid registration number; ProductType must be Update");
                    return ProductType.Update;
                }
                if (IsUpgradeFromSidexisXg())
                {
                    _logger.Debug("RegNoLicenseModel::DetermineProductType: IsUpgradeFromSidexisXG=true; ProductType must be Upgrade");
                    return ProductType.Upgrade;
                }
                _logger.Debug("RegNoLicenseModel::DetermineProductType: ProductType must be FullVersion");
                return ProductType.FullVersion;
            }
            return ProductType.Viewer;
        }

        /// <summary>
        /// Example: a client whose stored number is 0 gets true from the first check. A stored
        /// number that is valid only without thresholds also gets true.
        /// </summary>
        public bool RegistrationRequired()
        {
            if (!IsNetworkClient())
            {
                return false;
            }
            if (_registrationInfo == null || _registrationInfo.RegistrationNumber < 1)
            {
                return true;
            }
            if (IsValidRegistrationNumberForCurrentVersion(_registrationInfo.RegistrationNumber))
            {
                _logger.Debug("RegNoLicenseModel::RegistrationRequired: Found valid registration number for current version, no registration required");
                return false;
            }
            return true;
        }

        public void SaveRegistrationNumber(long registrationNumber)
        {
            Assertion.NotNull(registrationNumber, () => registrationNumber);
            // An invalid number returns silently, with nothing stored and no notification sent.
            if (!IsValidRegistrationNumberForCurrentVersion(registrationNumber))
            {                
                return;
            }
            if (_registrationInfo == null)
            {
                _registrationInfo = new RegistrationInfo();
            }
            // The field is set first, then persisted, then announced, so listeners reloading from
            // configuration see the new value.
            _registrationInfo.RegistrationNumber = registrationNumber;
            _owsConfiguration.StoreGlobalConfigurationFor(_registrationInfo);            
            _notificationSender.Inform(new LicenseInfoUpdatedNotification(_notificationSender.ClientGuid));
        }

        public long? TryGetRegistrationNumber()
        {
            // This is null only when no RegistrationInfo is held; an unset number reads as 0.
            return _registrationInfo?.RegistrationNumber;
        }

        private ProductType DetermineProductTypeForNewRegistration()
        {
            if (IsNetworkClient())
            {
                if (IsValidRegistrationNumberInGeneral(_registrationInfo.RegistrationNumber))
                {
                    _logger.Debug("RegNoLicenseModel::DetermineProductType: Found a general valid registration number; ProductType must be Update");
                    return ProductType.Update;
                }
                if (IsUpgradeFromSidexisXg())
                {
                    _logger.Debug("RegNoLicenseModel::DetermineProductType: IsUpgradeFromSidexisXG=true; ProductType must be Upgrade");
                    return ProductType.Upgrade;
                }
                _logger.Debug("RegNoLicenseModel::DetermineProductType: ProductType must be FullVersion");
                return ProductType.FullVersion;
            }
            return ProductType.Viewer;
        }

        private void LoadRegistrationInfo()
        {
            _registrationInfo = _owsConfiguration.LoadGlobalConfigurationFor<RegistrationInfo>();
        }

        private bool IsNetworkClient()
        {
            return RestRoleProvider.Role == OwsRestRole.OwsRestRoles.Client;
        }

        private bool IsUpgradeFromSidexisXg()
        {
            // A missing answer counts as no migration.
            return _installationInfoProvider.WasXgMigrationRequired ?? false;
        }

        private bool IsValidUpdateNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            // The update family is the range from 4300004837 up to but excluding 4400000000, with
            // remainder 416. Example: 4300100000 lies in the range but below THRESHOLD_4_3_UPDATE,
            // so it can pass only when the threshold is off.
            var res = (regNoToCheck >= 4300004837) && (regNoToCheck < 4400000000) && ((regNoToCheck % PRIME) == 416);
            if (!applyCurrentThreshold)
            {
                return res;
            }
            return res && !((regNoToCheck < THRESHOLD_4_3_UPDATE));
        }

        private bool IsValidUpgradeNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            // The upgrade family is the range from 4200004837 up to but excluding 4300000000, with
            // remainder 74; the threshold raises the lower bound to 4202720000.
            var res = (regNoToCheck >= 4200004837) && (regNoToCheck < 4300000000) && ((regNoToCheck % PRIME) == 74);
            if (!applyCurrentThreshold)
            {
                return res;
            }
            return res && !((regNoToCheck < THRESHOLD_4_3_UPGRADE));
        }

        private bool IsValidFullVersionNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            // This shortcut lets DEV_KEY (4100004837) pass even though it is below
            // THRESHOLD_4_3_FULLVERSION (4126000000), which would otherwise reject it.
            if (regNoToCheck == DEV_KEY)
            {
                return true;
            }
            var res = (regNoToCheck >= DEV_KEY) && (regNoToCheck < 4200000000) && ((regNoToCheck % PRIME) == 349);
            if (!applyCurrentThreshold)
            {
                return res;
            }
            return res && !((regNoToCheck < THRESHOLD_4_3_FULLVERSION));
        }

        private bool IsValidRegistrationNumberInGeneral(long regNoToCheck)
        {
            // True if the number fits any family's base range and remainder, ignoring version
            // thresholds.
            return IsValidUpdateNumber(regNoToCheck, false) || IsValidUpgradeNumber(regNoToCheck, false) || IsValidFullVersionNumber(regNoToCheck, false);
        }

        private bool IsValidRegistrationNumberForCurrentVersion(long regNoToCheck)
        {
            // Same as the general check, but each family must also reach its current-version
            // threshold.
            return IsValidUpdateNumber(regNoToCheck, true) || IsValidUpgradeNumber(regNoToCheck, true) || IsValidFullVersionNumber(regNoToCheck, true);
        }
    }
}
