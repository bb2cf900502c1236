using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Events;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// Provides the necessary properties and commands for the PatientEditor View
    /// </summary>
    public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        public IOwsCommand ChangeImageCommand { get; }
        public IOwsCommand DeleteImageCommand { get; }
        public IOwsCommand SaveCommand { get; }
        public IOwsCommand CancelCommand { get; }

        /// <summary>
        /// Object to prevent too many validation runs simutaniously
        /// </summary>
        private readonly AsyncDelayedSingularExecutor _validateOperation;

        /// <summary>
        /// Class that handles all BindableWeakEventListener's
        /// </summary>
        private readonly OwsWeakEventSubscriptionManager _eventSubscriptions;

        /// <summary>
        /// Object to log any occuring problem
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Object to access methods of the user manager
        /// </summary>
        private IUserManager _userManager;

        /// <summary>
        /// Instance of the patientmanagement model
        /// </summary>
        private PatientManagementModel _patientManagementModel;

        /// <summary>
        /// Instance of the patientmanagement ui interaction service
        /// </summary>
        private PatientManagementUiInteractionService _uiInteractionService;

        /// <summary>
        /// Button can be used if data has changed and is valid
        /// </summary>
        private bool _canSave;

        /// <summary>
        /// Button can be used if data has changed and is valid
        /// </summary>
        private bool _canCancel;

        /// <summary>
        /// True if the patient has been loaded
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Indicated if the ViewModel is loading or saving
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Indicates that the User is currently saving
        /// </summary>
        private bool _isSaving;

        /// <summary>
        /// The patientInfoModel for saving purpose
        /// </summary>
        private IPatientModel _patientModel;

        /// <summary>
        /// The patientEditModel used to display values
        /// </summary>
        private IPatientEditModel _patientEditModel;

        /// <summary>
        /// Action that gets invoked to close the view
        /// </summary>
        private Action<IPatientModel> _closeAction;

        /// <summary>
        /// Current image of the patient
        /// </summary>
        private ImageSource _patientImage;

        /// <summary>
        /// Stores the raw birthday string during editing.
        /// </summary>
        private string _birthDateEditingBackingField = null;
        private string _globalErrorString;

        /// <summary>
        /// Collection of all active doctors
        /// </summary>
        private ThreadDecoupledObservableCollection<DoctorCollectionItemViewModel> _doctors;

        /// <summary>
        /// Dictionary with validation errors on the interface. Key = Affected Porperty, Value = Error as String.
        /// </summary>
        private Dictionary<string, string> _validationErrors;

        /// <inheritdoc />
        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            set
            {
                // Equal values return early so bindings are not notified without a real change.
                if (value == _isInitialized) return;
                _isInitialized = value;
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsSaving
        {
            get
            {
                return _isSaving;
            }
            set
            {
                if (value == _isSaving) return;
                _isSaving = value;
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (value == _isBusy) return;
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool HasErrors
        {
            get
            {
                bool value;
                // The error dictionary is locked here, so reads stay consistent with writers that
                // may run on other threads.
                lock (_validationErrors)
                {
                    // True when either a global error or at least one field error with non-empty
                    // text exists; entries with empty text count as cleared.
                    value = !string.IsNullOrEmpty(GlobalErrorString) || _validationErrors.Any(kvp => !string.IsNullOrEmpty(kvp.Value));
                }
                return value;
            }
        }

        /// <summary>
        /// If an error exists on filed level, property contains the string to display
        /// </summary>
        public string GlobalErrorString
        {
            get
            {
                return _globalErrorString;
            }

            set
            {
                if (value == _globalErrorString) return;
                _globalErrorString = value;
                RaisePropertyChanged();
                // HasErrors is derived from this value, so it must be raised too or bound error
                // indicators stay stale.
                RaisePropertyChanged("HasErrors");
            }
        }

        /// <inheritdoc />
        public string LastName
        {
            get
            {
                // Returns null until the edit model exists, so the view can bind before the
                // patient is loaded.
                return _patientEditModel?.LastName.Get();
            }
            set
            {
                // Setters dereference the edit model without a null check, unlike the getters, so
                // they must not run before a patient is loaded.
                if (value == _patientEditModel.LastName.Get()) return;
                _patientEditModel.LastName.Set(value);
                RaisePropertyChanged();
                // Only last name, first name, card number and birth date trigger validation; the
                // other fields just notify the view.
                RunValidation();
            }
        }

        /// <inheritdoc />
        public string FirstName
        {
            get
            {
                return _patientEditModel?.FirstName.Get();
            }
            set
            {
                if (value == _patientEditModel.FirstName.Get()) return;
                _patientEditModel.FirstName.Set(value);
                RaisePropertyChanged();
                RunValidation();
            }
        }

        /// <inheritdoc />
        public Sex Gender
        {
            get
            {
                // Falls back to the default Sex value while no edit model is loaded.
                return _patientEditModel?.Gender.Get() ?? default(Sex);
            }
            set
            {
                if (value == _patientEditModel.Gender.Get()) return;
                _patientEditModel.Gender.Set(value);
                RaisePropertyChanged();
                // The image properties are raised on a gender change because the shown image can
                // depend on gender.
                RaisePropertyChanged("PatientImage");
                RaisePropertyChanged("DummyImage");
            }
        }

        /// <inheritdoc />
        public string CardId
        {
            get
            {
                return _patientEditModel?.CardId.Get();
            }
            set
            {
                if (value == _patientEditModel.CardId.Get()) return;
                _patientEditModel.CardId.Set(value);
                RaisePropertyChanged();
                RaisePropertyChanged("DateCardIdWatermark");
                RunValidation();
            }
        }

        /// <inheritdoc />
        public string BirthDate
        {
            get
            {
                // for users convenience, use the backing field as long as it holds the text of the last input.
                if (!string.IsNullOrEmpty(_birthDateEditingBackingField))
                {
                    // While this holds text it wins over the model, so the user keeps seeing
                    // exactly what was typed, including unparsable input.
                    return _birthDateEditingBackingField; // return the backing field, because that could be "garbage".
                }

                // No edit model or no birth-date field yields an empty string rather than null for
                // the view.
                if (_patientEditModel?.BirthDate == null)
                {
                    return string.Empty;
                }

                return Utilities.ConvertToString(_patientEditModel.BirthDate.Get());
            }
            set
            {
                // Cleared first so a stale typed value never outlives a new assignment; each
                // branch below sets it again only when needed.
                _birthDateEditingBackingField = null;
                DateTime? birthDate;
                if (string.IsNullOrEmpty(value))
                {
                    birthDate = null;
                }
                else if (DateTime.TryParse(value, out DateTime parsedDate))
                {
                    birthDate = parsedDate;
                }
                else
                {
                    // An unparsable entry stores DateTime.MaxValue in the model instead of keeping
                    // the old date, and returns before any change notification or validation run.
                    _patientEditModel.BirthDate.Set(DateTime.MaxValue); //UI should guard against setting this. But just to be sure.
                    // The backing field will be used by the getter. So the user gets his "garbage" he entered.
                    _birthDateEditingBackingField = value;
                    SetValidationError("BirthDate", Resources.Properties.Resources.InvalidDate);
                    return;
                }

                // Reached only for empty or parsable input, so any earlier invalid-date error is
                // cleared before the equality check can return early.
                RaiseError("BirthDate", null);
                // Compares the full parsed value, time of day included, while the model stores
                // only the date part, so text with a time can pass this check and set the same
                // date again.
                if (birthDate == _patientEditModel.BirthDate.Get()) return;
                // The backing field is refilled with the formatted date, so the getter shows the
                // normalized form; for null it becomes empty and the getter falls back to the
                // model.
                _birthDateEditingBackingField = Utilities.ConvertToString(birthDate);
                _patientEditModel.BirthDate.Set(birthDate?.Date);
                RaisePropertyChanged();
                // The watermark depends on both the birth date and the card number, so it is
                // refreshed whenever either changes.
                RaisePropertyChanged("DateCardIdWatermark");
                RunValidation();
            }
        }

        /// <inheritdoc />
        public string DateCardIdWatermark
        {
            get
            {
                DateTime? birthDate = _patientEditModel?.BirthDate.Get();

                // Empty when a non-blank card number or any birth date exists; otherwise shows the
                // hint that one of the two is required.
                return !string.IsNullOrWhiteSpace(CardId) || birthDate != null ? string.Empty : BasicResources.RequiredFieldCardIDOrBirthdate;
            }
        }

        /// <inheritdoc />
        public string BirthPlace
        {
            get
            {
                return _patientEditModel?.BirthPlace.Get();
            }
            set
            {
                if (value == _patientEditModel.BirthPlace.Get()) return;
                _patientEditModel.BirthPlace.Set(value);
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        public string InsuranceNumber
        {
            get
            {
                return _patientEditModel?.InsuranceNumber.Get();
            }
            set
            {
                if (value == _patientEditModel.InsuranceNumber.Get()) return;
                _patientEditModel.InsuranceNumber.Set(value);
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        public Guid? AttendingDoctor
        {
            get
            {
                return _patientEditModel?.AttendingDoctor.Get()?.Guid;
            }
            set
            {
                bool changed;
                // A null doctor and a null value count as unchanged, so the model is not touched
                // and no notification is raised.
                if (_patientEditModel.AttendingDoctor.Get() == null)
                {
                    changed = value != null;
                }
                else
                {
                    changed = _patientEditModel.AttendingDoctor.Get().Guid != value;
                }

                if (!changed)
                {
                    return;
                }

                if (value != null)
                {
                    // An id not found among the loaded doctors sets the attending doctor to null
                    // rather than keeping the previous one.
                    var doctor = _doctors.FirstOrDefault(x => x.Guid == value);
                    _patientEditModel.AttendingDoctor.Set(doctor?.GetEditModel());
                }
                else
                {
                    _patientEditModel.AttendingDoctor.Set(null);
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Collection with all docotrs for the attending doctor
        /// </summary>
        public ICollection<DoctorCollectionItemViewModel> Doctors
        {
            get
            {
                return _doctors;
            }
        }

        /// <summary>
        /// Image container with the patients image
        /// </summary>
        public ImageSource PatientImage
        {
            get
            {
                return _patientImage;
            }

            set
            {
                // Reference comparison: assigning the same image instance raises no notification.
                if (_patientImage == value) return;
                _patientImage = value;
                RaisePropertyChanged();
            }
        }
    }
}
