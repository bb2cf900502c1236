/*
 * Edits the patient privacy display settings. The constructor copies the stored configuration into
 * backing fields, the property setters let the view toggle each flag, and SaveConfiguration writes
 * all eight flags back through the writer. The setters for card id, first name, last name and
 * birth date adjust one another so that either the card id is shown or all three of the others
 * are. After each change, GlobalErrorValidation reports an error text and a modified flag to two
 * callbacks supplied by the owner.
 */
using System;
using System.Windows;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using IHipaaConfigurationWriter = Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationWriter;
using HipaaConfigData = Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.HipaaConfigData;
using VelnoLin.Presentation.Common;

namespace Evvovik.PatientManagement.ViewModel
{
    public class HipaaConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives the current error text after each validation; an empty string means the
        /// settings pass the card-id rule.
        /// </summary>
        private readonly Action<string> _onValidChanged;
        /// <summary>
        /// Receives whether the edited flags differ from the configuration that the gateway
        /// returns.
        /// </summary>
        private readonly Action<bool> _onModifiedChanged;
        /// <summary>
        /// Read once at construction, and again on every IsModified call as the baseline for change
        /// detection.
        /// </summary>
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly IHipaaConfigurationWriter _hipaaConfigurationWriter;

        private string _globalErrorString;
        private string _globalInfoString;

        private bool _showCardId;
        public bool ShowCardId {
            get => _showCardId;
            set
            {
                CompareSetRaiseProperty(ref _showCardId, value);

                // Hiding the card id needs all three name and birth fields visible, so any hidden
                // one is switched back on. For example, with ShowBirthDate false, setting this to
                // false turns first name, last name and birth date true. Each of those setters
                // runs its own validation, so the callbacks can fire several times with in-between
                // states before the final call below.
                if (_showCardId == false && (_showFirstName == false || _showLastName == false || _showBirthDate == false))
                {
                    ShowFirstName = true;
                    ShowLastName = true;
                    ShowBirthDate = true;
                }

                GlobalErrorValidation();
            }
        }

        private bool _showLastName;
        public bool ShowLastName {
            get => _showLastName;
            set
            {
                CompareSetRaiseProperty(ref _showLastName, value);
                // Keeps the rule that the card id is shown whenever a name or birth field is
                // hidden. The card id setter then receives true, so its cascade does not run.
                if (_showLastName == false && ShowCardId == false)
                {
                    ShowCardId = true;
                }
                GlobalErrorValidation();
            }
        }

        private bool _showFirstName;
        public bool ShowFirstName {
            get => _showFirstName;
            set
            {
                CompareSetRaiseProperty(ref _showFirstName, value);
                // Same rule as for the last name.
                if (_showFirstName == false && ShowCardId == false)
                {
                    ShowCardId = true;
                }
                GlobalErrorValidation();
            }
        }

        private bool _showBirthDate;
        public bool ShowBirthDate {
            get => _showBirthDate;
            set
            {
                CompareSetRaiseProperty(ref _showBirthDate, value);
                // Same rule as for the last name, written as nested checks.
                if (_showBirthDate == false)
                {
                    if (ShowCardId == false)
                    {
                        ShowCardId = true;
                    }
                }
                GlobalErrorValidation();
            }
        }

        private bool _showPatientImage;
        public bool ShowPatientImage {
            get => _showPatientImage;
            set
            {
                // The image flag takes no part in the card-id rule but still refreshes the error
                // and modified reports.
                CompareSetRaiseProperty(ref _showPatientImage, value);
                GlobalErrorValidation();
            }
        }

        private bool _useOnPatientTables;
        public bool UseOnPatientTables
        {
            get => _useOnPatientTables;
            set
            {
                CompareSetRaiseProperty(ref _useOnPatientTables, value);
                GlobalErrorValidation();
            }
        }

        private bool _useOnPatientDetails;
        public bool UseOnPatientDetails
        {
            get => _useOnPatientDetails;
            set
            {
                CompareSetRaiseProperty(ref _useOnPatientDetails, value);
                GlobalErrorValidation();
            }
        }

        private bool _useOnPatientDisplay;
        public bool UseOnPatientDisplay
        {
            get => _useOnPatientDisplay;
            set
            {
                CompareSetRaiseProperty(ref _useOnPatientDisplay, value);
                GlobalErrorValidation();
            }
        }

        public string GlobalErrorString
        {
            get => _globalErrorString;
            set
            {
                CompareSetRaiseProperty(ref _globalErrorString, value);
            }
        }

        public string GlobalInfoString
        {
            get => _globalInfoString;
            set
            {
                CompareSetRaiseProperty(ref _globalInfoString, value);
            }
        }

        public HipaaConfigViewModel(IHipaaConfigurationGateway hipaaConfigurationGateway, IHipaaConfigurationWriter hipaaConfigurationWriter, Action<string> onValidChanged, Action<bool> onModifiedChanged)
        {
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _hipaaConfigurationWriter = hipaaConfigurationWriter;
            _onValidChanged = onValidChanged;
            _onModifiedChanged = onModifiedChanged;

            // Fields are assigned directly instead of through the setters, so a stored
            // configuration that breaks the card-id rule stays as loaded and shows up as the error
            // set by the validation below.
            var config = _hipaaConfigurationGateway.GetHipaaConfiguration();

            _showCardId = config.ShowCardId;
            _showLastName = config.ShowLastName;
            _showFirstName = config.ShowFirstName;
            _showBirthDate = config.ShowBirthDate;
            _showPatientImage = config.ShowPatientImage;
            _useOnPatientTables = config.UseOnPatientTables;
            _useOnPatientDetails = config.UseOnPatientDetails;
            _useOnPatientDisplay = config.UseOnPatientDisplay;

            // Sends the initial error and modified state. Both callbacks must be non-null, because
            // invoking a null delegate here throws during construction.
            GlobalErrorValidation();
        }

        public void SaveConfiguration()
        {
            // Copies the current flags whether or not the error string is empty. Saving does not
            // rerun validation, so the modified callback is not refreshed by this call.
            var hipaaConfigData = new HipaaConfigData
            {
                ShowBirthdate = ShowBirthDate,
                ShowCardId = ShowCardId,
                ShowFirstName = ShowFirstName,
                ShowLastName = ShowLastName,
                ShowPatientImage = ShowPatientImage,
                UseOnPatientTables = UseOnPatientTables,
                UseOnPatientDetails = UseOnPatientDetails,
                UseOnPatientDisplay = UseOnPatientDisplay
            };
            _hipaaConfigurationWriter.SaveHipaaConfiguration(hipaaConfigData);
        }

        private void GlobalErrorValidation()
        {
            // After any setter finishes, the rule holds again, so a lasting error can only come
            // from a loaded configuration. It stays until a setter brings the card id back or all
            // three other fields are shown.
            if ((ShowLastName == false || ShowFirstName == false || ShowBirthDate == false) && ShowCardId == false)
            {
                GlobalErrorString = Resources.Properties.Resources.NoElementExceptPatientImageSelected;
            }
            else
            {
                GlobalErrorString = string.Empty;
            }

            _onValidChanged.Invoke(GlobalErrorString);
            _onModifiedChanged.Invoke(IsModified());
        }

        /// <summary>
        /// Compares each flag with a fresh read from the gateway and returns true at the first
        /// difference; if all eight match it returns false. Because the baseline is read again each
        /// time, a change the user undoes counts as unmodified.
        /// </summary>
        private bool IsModified()
        {
            var config = _hipaaConfigurationGateway.GetHipaaConfiguration();

            if (config.ShowCardId != ShowCardId)
            {
                return true;
            }

            if (config.ShowFirstName != ShowFirstName)
            {
                return true;
            }

            if (config.ShowLastName != ShowLastName)
            {
                return true;
            }

            if (config.ShowBirthDate != ShowBirthDate)
            {
                return true;
            }

            if (config.ShowPatientImage != ShowPatientImage)
            {
                return true;
            }

            if (config.UseOnPatientDetails != UseOnPatientDetails)
            {
                return true;
            }

            if (config.UseOnPatientTables != UseOnPatientTables)
            {
                return true;
            }

            if (config.UseOnPatientDisplay != UseOnPatientDisplay)
            {
                return true;
            }

            return false;
        }
    }
}
