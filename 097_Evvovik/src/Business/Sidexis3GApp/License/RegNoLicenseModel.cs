/*
 * Decides, from the stored registration number and the machine's role, which product type applies
 * and whether registration is still needed, and it checks and stores new numbers. The constructor
 * loads a RegistrationInfo from global configuration and subscribes to LicenseInfoUpdatedEvent, so
 * every published license change reloads that shared field. Dispose removes the subscription.
 * Saving a valid number writes it back to global configuration, then publishes a license-update
 * notification to the global instance. A machine whose role is not client is treated as Viewer and
 * never needs registration.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Data.Notifications.Dto.V1.License;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Configuration;
using static VelnoLin.Tools.Configuration.Contracts.OwsRestRole;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.License;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Sidexis.Business.Common.Contracts.Installation;
using Evvovik.Sidexis.Business.Common.Contracts.License;
using System;
using System.Threading;

namespace Evvovik.Business.Sidexis3GApp.License
{
    public sealed class RegNoLicenseModel : IRegNoLicenseModel, IDisposable
    {
        // Constructors 
        // ----------------------------------------------------------------------------

        public RegNoLicenseModel(
            IInstallationInfoProvider installationInfoProvider,
            INotificationSendingManager notificationSendingManager,
            IOwsEventAggregator eventAggregator,
            IOwsCategorizedConfiguration owsConfiguration,
            ILoggerService loggerService)
        {
            Assertion.NotNull(owsConfiguration, () => owsConfiguration);
            _installationInfoProvider = installationInfoProvider;
            _owsConfiguration = owsConfiguration;
            _logger = loggerService.GetLogger(GetType());
            _eventAggregator = eventAggregator;
            _notificationSendingManager = notificationSendingManager;
            LoadRegistrationInfo();

            // If the configuration holds no entry, a fresh RegistrationInfo with number 0 is used,
            // which RegistrationRequired treats as missing on clients.
            if (_registrationInfo == null)
                _registrationInfo = new RegistrationInfo();

            // Keeps _registrationInfo in step with numbers saved elsewhere; the handler stays
            // attached until Dispose unsubscribes it.
            _eventAggregator.GetEvent<LicenseInfoUpdatedEvent>().Subscribe(OnLicenseInfoUpdated);
        }

        // Methods 
        // ----------------------------------------------------------------------------

        public bool CheckAccess(long regNoToCheck)
        {
            bool result = false;
            // Which numbers are accepted depends on the product type derived from the currently
            // stored number. For example, with no valid stored number and an XG migration, only
            // upgrade or full-version numbers pass, while a Viewer accepts any value.
            switch (DetermineProductTypeForNewRegistration())
            {
                case ProductType.Viewer:
                    result = true;
                    break;

                case ProductType.Update:
                    result = RegNoLicenseChecker.IsValidRegistrationNumberForCurrentVersion(regNoToCheck);
                    break;

                case ProductType.Upgrade:
                    result = RegNoLicenseChecker.IsValidUpgradeNumber(regNoToCheck, true) 
                        || RegNoLicenseChecker.IsValidFullVersionNumber(regNoToCheck, true);
                    break;

                case ProductType.FullVersion:
                    result = RegNoLicenseChecker.IsValidFullVersionNumber(regNoToCheck, true);
                    break;

                // Any other product type denies access.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Unlike DetermineProductTypeForNewRegistration, the Update branch here tests the stored
        /// number with IsValidUpdateNumber; the checks then fall through to Upgrade and FullVersion
        /// in the same order.
        /// </summary>
        public ProductType DetermineProductType()
        {
            if (!IsNetworkClient())
                return ProductType.Viewer;

            if (_registrationInfo != null
                && RegNoLicenseChecker.IsValidUpdateNumber(_registrationInfo.RegistrationNumber, true))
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

        public bool RegistrationRequired()
        {
            if (!IsNetworkClient())
                return false;

            // A stored number below 1, such as the default 0, counts as unregistered.
            if (_registrationInfo == null || _registrationInfo.RegistrationNumber < 1)
                return true;

            // A stored number that fails the current-version check still requires registration;
            // only a current-version pass returns false.
            if (RegNoLicenseChecker.IsValidRegistrationNumberForCurrentVersion(_registrationInfo.RegistrationNumber))
            {
                _logger.Debug("RegNoLicenseModel::RegistrationRequired: Found valid registration number for current version, no registration required");
                return false;
            }

            return true;
        }

        public void SaveRegistrationNumber(long registrationNumber)
        {
            Assertion.NotNull(registrationNumber, () => registrationNumber);
            // A number not valid for the current version is ignored silently: nothing is stored
            // and no notification is sent.
            if (RegNoLicenseChecker.IsValidRegistrationNumberForCurrentVersion(registrationNumber))
            {
                if (_registrationInfo == null)
                    _registrationInfo = new RegistrationInfo();

                _registrationInfo.RegistrationNumber = registrationNumber;
                // Persists before notifying, so listeners that reload from configuration,
                // including this instance via OnLicenseInfoUpdated, read the new number.
                _owsConfiguration.StoreGlobalConfigurationFor(_registrationInfo);

                var licenseInfoChanged = new LicenseInfoUpdatedNotification(NotificationScope.GlobalInstanceGuid);
                // The notification is published while a global-instance scope is active; the
                // returned task is not awaited, so the method returns without waiting for
                // delivery.
                using (new NotificationScope(NotificationScopeSelection.GlobalInstance))
                {
                    var _ = _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(licenseInfoChanged), CancellationToken.None);
                }
            }
        }

        public long? TryGetRegistrationNumber()
        {
            // Null when the configuration returned no entry on the last reload; otherwise the
            // stored number, possibly 0.
            return _registrationInfo?.RegistrationNumber;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Event Listener
        // ----------------------------------------------------------------------------

        private void OnLicenseInfoUpdated(LicenseInfoUpdatedArgs licenseInfoUpdatedArgs)
        {
            // Replaces the field with whatever the configuration now holds, which may be null.
            LoadRegistrationInfo();
        }

        // Methods 
        // ----------------------------------------------------------------------------

        private ProductType DetermineProductTypeForNewRegistration()
        {
            if (!IsNetworkClient())
                return ProductType.Viewer;

            // Here the stored number is tested with IsValidRegistrationNumberInGeneral rather than
            // IsValidUpdateNumber; a pass makes the new registration an Update.
            if (_registrationInfo != null
                && RegNoLicenseChecker.IsValidRegistrationNumberInGeneral(_registrationInfo.RegistrationNumber))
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

        private void LoadRegistrationInfo()
        {
            _registrationInfo = _owsConfiguration.LoadGlobalConfigurationFor<RegistrationInfo>();
        }

        private bool IsNetworkClient()
        {
            // Only the client REST role counts as a network client; every other role leads callers
            // to Viewer or no registration.
            return RestRoleProvider.Role == OwsRestRoles.Client;
        }

        private bool IsUpgradeFromSidexisXg()
        {
            // An unknown migration state (null) counts as no upgrade.
            if (!_installationInfoProvider.WasXgMigrationRequired.HasValue)
                return false;

            return _installationInfoProvider.WasXgMigrationRequired.Value;
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls unsubscribe only once.
            if (!_isDisposed)
            {
                _eventAggregator.GetEvent<LicenseInfoUpdatedEvent>().Unsubscribe(OnLicenseInfoUpdated);
                _isDisposed = true;
            }
        }

        // Variables 
        // ----------------------------------------------------------------------------

        private readonly IInstallationInfoProvider _installationInfoProvider;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly ILogger _logger;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly INotificationSendingManager _notificationSendingManager;

        /// <summary>
        /// Shared by all checks; replaced by LoadRegistrationInfo on construction and on every
        /// license-update event.
        /// </summary>
        private RegistrationInfo _registrationInfo = null;
        private bool _isDisposed;
    }
}
