/*
 * Keeps this station's registration state. The constructor loads the station-specific
 * RegistrationConfiguration once and caches it. On the first start, when no installation date is
 * stored, it records the current time, sets the hint flag and saves the configuration. Later
 * changes to ShowRegistrationHint are written back through the same cached object, and
 * InstallationDate stays at the value read during construction.
 */
namespace Evvovik.Business.Sidexis3GApp.Registration
{
    using System;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Configuration;
    using Evvovik.Business.Sidexis3GApp.Contracts.Registration;
    using Evvovik.Sidexis3GApp.Registration;
    using System.Configuration;

    /// <summary>
    /// Model for the Sidexis 3 registration status.
    /// </summary>
    public class RegistrationModel : IRegistrationModel
    {
        #region fields

        private readonly ILogger _logger;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;

        private RegistrationConfiguration _registrationConfiguration;
        private bool _showRegistrationHint;
        private DateTime? _installationDate;

        #endregion

        /// <summary>Reads the station's registration state (recording the first start) when created.</summary>
        public RegistrationModel(IOwsCategorizedConfiguration owsConfiguration, ILoggerService loggerService)
        {
            _owsConfiguration = owsConfiguration;
            _logger = loggerService.GetLogger(GetType());
            GetConfigurationValues();
        }

        #region properties

        /// <summary>Gets or sets the flag whether the registration hint button is shown.</summary>
        public bool ShowRegistrationHint
        {
            get
            {
                return _showRegistrationHint;
            }
            set
            {
                // Setting the current value again returns here, so nothing is written to the
                // configuration store.
                if (_showRegistrationHint == value)
                {
                    return;
                }

                try
                {
					// A store failure is caught and logged as a warning and does not propagate, so
					// the caller's assignment still succeeds.
					SetConfigurationValueShowRegistrationHint(value);
                }
                catch (Exception e)
                {
                    _logger.WarnFormat("config file could not be loaded or saved correctly", e);
                }
                finally
                {
                    // Because this sits in finally, the in-memory flag changes even when saving
                    // failed, so it can differ from the stored configuration until a later store
                    // succeeds.
                    _showRegistrationHint = value;
                }
            }
        }

        /// <summary>Gets the registration installation date.</summary>
        public DateTime? InstallationDate => _installationDate;

        #endregion

        #region methods

        private void GetConfigurationValues()
        {
            _registrationConfiguration = _owsConfiguration.LoadStationSpecificConfigurationFor<RegistrationConfiguration>();
            // A missing installation date marks the first start; later constructions skip this
            // block and keep the stored date and flag.
            if (!_registrationConfiguration.InstallationDate.HasValue)
            {
                _registrationConfiguration.InstallationDate = DateTime.Now;
                // The hint is enabled only when RestRoleProvider.Role differs from the default
                // value of OwsRestRoles.
                _registrationConfiguration.ShowRegistrationHint = RestRoleProvider.Role != default(VelnoLin.Tools.Configuration.Contracts.OwsRestRole.OwsRestRoles);
                _owsConfiguration.StoreStationSpecificConfigurationFor(_registrationConfiguration);
            }

            _showRegistrationHint = _registrationConfiguration.ShowRegistrationHint;
            _installationDate = _registrationConfiguration.InstallationDate;
        }

        private void SetConfigurationValueShowRegistrationHint(bool value)
        {
			// The whole cached configuration object is stored, so the installation date recorded
			// at construction is written again along with the flag.
			_registrationConfiguration.ShowRegistrationHint = value; 
			_owsConfiguration.StoreStationSpecificConfigurationFor(_registrationConfiguration);
		}


        #endregion
    }
}
