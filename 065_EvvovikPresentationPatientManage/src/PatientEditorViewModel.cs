namespace Evvovik.Presentation.PatientManagement
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Microsoft.Win32;

    using VelnoLin.Business.MediaManagement.Contracts.Path;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Data.Dto.Media;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Resources.Properties;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Patient;
    using VelnoLin.Tools.Extensions.Query;
    using VelnoLin.Tools.Extensions.Query.Contracts;

    using Evvovik.Business.PatientManagement.Contracts;
    using Evvovik.PatientManagement.Resources.Properties;
    using Evvovik.Presentation.PatientManagement.Contracts;

    /// <summary>
    /// View model behind the patient editor; it copies the edit patient of the model into its own
    /// properties, validates them through IDataErrorInfo, and writes them back only on save.
    /// </summary>
    public class PatientEditorViewModel : ViewModelBase, IDataErrorInfo, IPatientEditorViewModel
    {
        private readonly IPatientManager _patientManager;

        private readonly IOwsUICommand _saveCommand;

        private readonly IOwsUICommand _cancelCommand;

        private IPatientManagementModel _model;

        private ILogger _logger;

        private bool _saveEnabled;

        private string _firstName;

        /// <summary>
        /// encapsulates the Family name of a patient in the patient editor
        /// </summary>
        private string _lastName;

        /// <summary>
        /// encapsulates the Birth date of a patient in the patient editor
        /// </summary>
        private DateTime? _birthDate;

        /// <summary>
        /// encapsulates the gender of a patient in the patient editor
        /// </summary>
        private Sex _sex;

        /// <summary>
        /// encapsulates the insurance number of a patient in the patient editor
        /// </summary>
        private string _insuranceNumber;

        /// <summary>
        /// encapsulates the birthplace of a patient in the patient editor
        /// </summary>
        private string _birthplace;

        private string _birthDateText;

        private string _globalErrorString;

        private IOwsUICommand _addImageCommand;

        private IOwsUICommand _deleteImageCommand;

        /// <summary>
        /// encapsulates the card id of a patient in the patient editor
        /// </summary>
        private string _cardId;

        private string _globalInfoString;

        private ImageSource _dummyPatientImage;

        private ObservableCollection<IUserModel> _doctorModelList;

        /// <summary>
        /// encapsulates the picture of a patient in the patient editor
        /// </summary>
        private ImageSource _patientImage;

        /// <summary>
        /// encapsulates the attending doctor of a patient in the patient editor
        /// </summary>
        private IUserModel _attendingDoctorModel;

        /// <summary>
        ///     Minimum allowed date time used for non-empty date values
        /// </summary>
        private static readonly DateTime _minDateTime = new DateTime(1880, 1, 1);

        /// <summary>
        /// All four services are required; the logger is created once here and the doctor list
        /// starts loading without being awaited.
        /// </summary>
        public PatientEditorViewModel(IPatientManager patientManager, IOwsEventAggregator eventAggregator, VelnoLin.Business.UserManagement.Contracts.IUserManager owsUserManager, ILoggerService loggerService)
        {
            Assertion.NotNull(patientManager, () => patientManager);
            Assertion.NotNull(eventAggregator, () => eventAggregator);
            Assertion.NotNull(owsUserManager, () => owsUserManager);
            Assertion.NotNull(loggerService, () => loggerService);

            this._patientManager = patientManager;

            if (this._logger == null)
            {
                this._logger = loggerService.GetLogger(this.GetType());
            }

            // The subscription keeps a strong reference, so this view model stays alive as long as
            // the event aggregator does.
            eventAggregator.GetEvent<PatientModifiedEvent>().Subscribe(this.OnPatientModifiedMessage, OwsThreadOption.UIThread, true);

            // CanSave runs full validation, including a patient count query, every time the
            // command system asks whether saving is possible.
            this._saveCommand = new OwsUICommand(x => this.OnSave(), x => this.CanSave());
            this._cancelCommand = new OwsUICommand(x => this.OnCancel(), x => true);
            this.WasPatientImageChanged = false;

            // Starts with no birth date, so the group rule in DateCardIdWatermark and CanSave sees
            // an empty date until a patient is loaded.
            this.BirthDate = null;
            this._doctorModelList = new ObservableCollection<IUserModel>();
            // LoadDoctors is async void; the list fills after the constructor returns, and an
            // exception there is not caught by the caller.
            this.LoadDoctors(owsUserManager);
        }

        /// <summary>
        /// Gets or sets a global property that encapsulates the error string that occurs.
        /// </summary>
        public string GlobalErrorString
        {
            get
            {
                return this._globalErrorString;
            }

            set
            {
                this._globalErrorString = value;
                this.RaisePropertyChanged("GlobalErrorString");
            }
        }

        /// <summary>
        /// Gets or sets a global property that encapsulates the info string that is shown to the user.
        /// </summary>
        public string GlobalInfoString
        {
            get
            {
                return this._globalInfoString;
            }

            set
            {
                this._globalInfoString = value;
                this.RaisePropertyChanged("GlobalInfoString");
            }
        }

        /// <summary>
        /// gets or sets a property that encapsulates the boolean value 
        /// indicating whether the birth-date field 
        /// currently is edited by o program or by user
        /// </summary>
        public bool IsEditingBirthDate { get; set; }

        /// <summary>
        ///     gets or sets a property that encapsulates the Family name of a patient in the patient editor
        /// </summary>
        public string LastName
        {
            get
            {
                return this._lastName;
            }

            set
            {
                if (this._lastName == value)
                {
                    return;
                }

                // Changes made while loading a patient do not count as user edits, so validation
                // stays silent until the user types.
                if (!this.IsInitializing)
                {
                    this.HasChanged = true;
                }

                this._lastName = value;
                this.RaisePropertyChanged("LastName");
            }
        }

        /// <summary>
        ///     gets or sets a property that encapsulates the first name of a patient in the patient editor
        /// </summary>
        public string FirstName
        {
            get
            {
                return this._firstName;
            }

            set
            {
                if (this._firstName == value)
                {
                    return;
                }

                if (!this.IsInitializing)
                {
                    this.HasChanged = true;
                }

                this._firstName = value;
                this.RaisePropertyChanged("FirstName");
            }
        }

        /// <summary>
        /// Gets the add image command.
        /// </summary>
        public IOwsUICommand AddImageCommand
        {
            get
            {
                return this._addImageCommand ?? (this._addImageCommand = new OwsUICommand(o => this.AddImage(), o => true));
            }
        }

        /// <summary>
        /// Gets the delete image command.
        /// </summary>
        public IOwsUICommand DeleteImageCommand
        {
            get
            {
                return this._deleteImageCommand ?? (this._deleteImageCommand = new OwsUICommand(o => this.DeleteImage(), o => this.PatientImage != null));
            }
        }

        /// <summary>
        /// Gets or sets the CardId.
        /// </summary>
        public string CardId
        {
            get
            {
                return this._cardId;
            }

            set
            {
                // Null becomes an empty string and surrounding spaces are removed, so "  A1 " and
                // "A1" count as the same card ID and do not mark a change.
                string value2 = value?.Trim() ?? string.Empty;
                if (this._cardId == value2)
                {
                    return;
                }

                if (!this.IsInitializing)
                {
                    this.HasChanged = true;
                }

                this._cardId = value2;
                this.RaisePropertyChanged("CardId");
                // The watermark depends on both card ID and birth date, so it is refreshed from
                // both setters.
                this.RaisePropertyChanged("DateCardIdWatermark");
            }
        }

        /// <summary>
        /// Gets or sets property that encapsulates the boolean value 
        /// indicating whether the external-card-id 
        /// of this patient should be considered as a meaningful, informative property in this module
        /// </summary>
        public bool IsCardIdExternal { get; set; }

        /// <summary>
        ///     gets or sets a property that encapsulates the entered text of BirthDate of a patient in the patient editor
        /// </summary>
        public string BirthDateText
        {
            get
            {
                return this._birthDateText;
            }

            set
            {
                this._birthDateText = value;
                if (!string.IsNullOrEmpty(value))
                {
                    // Parsing uses the current culture, the same one ToShortDateString uses in
                    // InitializePatientData, so loaded dates parse back to the same value.
                    if (DateTime.TryParse(this._birthDateText, out var date))
                    {
                        // Dates before 1880-01-01 are treated as unreadable input.
                        if (date >= _minDateTime)
                        {
                            this.BirthDate = date;
                        }
                        else
                        {
                            // Unreadable or too early text becomes a date about 100 days before
                            // DateTime.MaxValue; it is never equal to a real date and lies after
                            // now, so ValidateBirthDate reports it as invalid instead of clearing
                            // the field.
                            this.BirthDate = DateTime.MaxValue.Subtract(new TimeSpan(100, 0, 0, 0));
                        }
                    }
                    else
                    {
                        this.BirthDate = DateTime.MaxValue.Subtract(new TimeSpan(100, 0, 0, 0));
                    }
                }
                else
                {
                    // Empty text clears the date, which lets the card ID satisfy the rule that one
                    // of the two is needed.
                    this.BirthDate = null;
                }

                this.RaisePropertyChanged("BirthDateText");
            }
        }

        /// <summary>
        ///     gets or sets a property that encapsulates the Birth date of a patient in the patient editor
        /// </summary>
        public DateTime? BirthDate
        {
            get
            {
                return this._birthDate;
            }

            set
            {
                if (value == this._birthDate)
                {
                    return;
                }

                if (!this.IsInitializing)
                {
                    this.HasChanged = true;
                }

                this._birthDate = value;
                this.RaisePropertyChanged("BirthDate");
                this.RaisePropertyChanged("DateCardIdWatermark");
            }
        }

        /// <summary>
        ///     gets or sets a property that encapsulates the Sex of a patient in the patient editor
        /// </summary>
        public Sex Sex
        {
            get
            {
                return this._sex;
            }

            set
            {
                if (this._sex == value)
                {
                    return;
                }

                // Sex, insurance number, birthplace and attending doctor do not set HasChanged, so
                // editing only these does not start validation of the other fields.
                this._sex = value;
                this.RaisePropertyChanged("Sex");
                // The dummy image depends on sex, so both image bindings are refreshed when it
                // changes.
                this.RaisePropertyChanged("PatientImage");
                this.RaisePropertyChanged("DummyImage");
            }
        }

        /// <summary>
        ///     gets or sets a property that encapsulates the insurance number of a patient in the patient editor
        /// </summary>
        public string InsuranceNumber
        {
            get
            {
                return this._insuranceNumber;
            }
            set
            {
                string newValue = value;
                if (this._insuranceNumber == newValue)
                {
                    return;
                }
                this._insuranceNumber = newValue;

                this.RaisePropertyChanged("InsuranceNumber");
            }
        }

        /// <summary>
        ///     gets or sets a property that encapsulates the Birthplace of a patient in the patient editor
        /// </summary>
        public string Birthplace
        {
            get
            {
                return this._birthplace;
            }
            set
            {
                string newValue = value;
                if (this._birthplace == newValue)
                {
                    return;
                }

                this._birthplace = newValue;

                this.RaisePropertyChanged("Birthplace");
            }
        }

        /// <summary>
        /// gets or sets a property that encapsulates the attending doctor in the patient editor
        /// </summary>
        public IUserModel AttendingDoctorModel
        {
            get
            {
                return this._attendingDoctorModel;
            }

            set
            {
                if (this._attendingDoctorModel == value)
                {
                    return;
                }

                this._attendingDoctorModel = value;
                this.RaisePropertyChanged("AttendingDoctorModel");
            }
        }

        /// <summary>
        /// gets or sets a property that encapsulates the picture of the patient in the patient editor
        /// </summary>
        public ImageSource PatientImage
        {
            get
            {
                return this._patientImage;
            }
            set
            {
                if (this._patientImage == value)
                {
                    return;
                }

                this._patientImage = value;
                this.RaisePropertyChanged("PatientImage");
            }
        }

        /// <summary>
        /// Gets the list of doctors that can be selected as attending doctor.
        /// </summary>
        public System.Collections.Generic.IList<IUserModel> DoctorModelList => this._doctorModelList;

        /// <summary>
        /// Gets the date and card id watermark string.
        /// </summary>
        public string DateCardIdWatermark
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.CardId) || this.BirthDate.HasValue)
                {
                    return string.Empty;
                }

                return BasicResources.RequiredFieldCardIDOrBirthdate;
            }
        }

        /// <summary>
        ///     gets a property that encapsulates the save command for the patient editor
        /// </summary>
        public ICommand SaveCommand => this._saveCommand;

        /// <summary>
        ///     gets a property that encapsulates the cancel command for the patient editor
        /// </summary>
        public ICommand CancelCommand => this._cancelCommand;

        /// <summary>
        ///     gets or sets a property that encapsulates the value determining whether the save command
        ///     shall be enabled for the patient editor
        /// </summary>
        public bool SaveEnabled
        {
            get
            {
                return this._saveEnabled;
            }
            set
            {
                this._saveEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the patient image was changed.
        /// </summary>
        public bool WasPatientImageChanged { get; set; }

        /// <summary>
        ///     gets or sets the currently used model
        /// </summary>
        public IPatientManagementModel Model
        {
            get
            {
                return this._model;
            }
            set
            {
                // The same model assigned again is ignored, so its handler is never attached
                // twice.
                if (this._model == value)
                {
                    return;
                }

                if (this._model != null)
                {
                    this._model.PropertyChanged -= this.ModelPropertyChanged;
                }

                this._model = value;
                // Patient data is loaded before the new handler is attached; assigning null throws
                // on the next line.
                this.InitializePatientData();
                this._model.PropertyChanged += this.ModelPropertyChanged;
            }
        }

        /// <summary>
        ///     Implement IDataErrorInfo.
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        ///     Gets whether the initialization of this class is in progress.
        ///     This is used to determine if a validation should be executed
        /// </summary>
        private bool IsInitializing { get; set; }

        /// <summary>
        ///     Gets or sets whether the properties of the model were changed since the last validation.
        ///     This is used to determine if a validation should be executed
        /// </summary>
        private bool HasChanged { get; set; }

        /// <summary>
        /// Each field is validated only after a user edit, and each one first runs the duplicate
        /// check, which sets GlobalErrorString as a side effect.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "FirstName")
                {
                    if (!this.HasChanged)
                    {
                        return string.Empty;
                    }

                    this.ValidateForDuplicate();
                    return this.ValidateFirstName();
                }
                if (columnName == "LastName")
                {
                    if (!this.HasChanged)
                    {
                        return string.Empty;
                    }

                    this.ValidateForDuplicate();
                    return this.ValidateLastName();
                }
                if (columnName == "CardId")
                {
                    if (!this.HasChanged)
                    {
                        return string.Empty;
                    }

                    this.ValidateForDuplicate();
                    // When the card ID is external, an empty birth date is reported on the card ID
                    // and birth date fields before the card ID itself is checked.
                    var error = this.ValidateGroup();
                    if (string.IsNullOrEmpty(error))
                    {
                        return this.ValidateCardId();
                    }

                    return error;
                }
                if (columnName == "BirthDateText")
                {
                    if (!this.HasChanged)
                    {
                        return string.Empty;
                    }

                    this.ValidateForDuplicate();
                    var error = this.ValidateGroup();
                    if (string.IsNullOrEmpty(error))
                    {
                        return this.ValidateBirthDate();
                    }

                    return error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Tests that a string contains no whitespace characters other than plain spaces.
        /// </summary>
        /// <param name="contentToCheck">The content to check for white spaces.</param>
        /// <returns><c>true</c> if the <paramref name="contentToCheck" /> is not empty and contains no whitespace other than spaces</returns>
        private static bool ContainsSymbolsForName(string contentToCheck)
        {
            // Null or empty input fails, so CanSave also rejects empty names with this check.
            if (string.IsNullOrEmpty(contentToCheck))
            {
                return false;
            }

            foreach (char c in contentToCheck)
            {
                // Ordinary spaces are allowed; tabs, line breaks and other whitespace make the
                // value invalid.
                if (char.IsWhiteSpace(c) && c != ' ')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates the name and birthdate to prevent duplicate patients from being added.
        /// </summary>
        private void ValidateForDuplicate()
        {
            var firstName = this.FirstName;
            var lastName = this.LastName;
            if (!string.IsNullOrEmpty(firstName))
            {
                firstName = firstName.Trim();
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                lastName = lastName.Trim();
            }

            // Names are trimmed for comparison only; the stored properties keep what the user
            // typed.
            var patientInfo = new PatientInfo(firstName, lastName, this.BirthDate, this.CardId, false);

            var valid = this._patientManager.IsPatientDataValid(patientInfo);
            var existing = this._patientManager.TryFindExistingPatient(patientInfo, true, out var canCreatePatient);
            // A clash counts only if the manager finds the data valid and either allows a new
            // patient with this data or finds a patient with another Guid than the one being
            // edited.
            if (valid &&
                    (canCreatePatient ||
                    (existing != null && this.Model.EditPatient != null && existing.Guid != this.Model.EditPatient.Guid)))
            {
                this.GlobalErrorString = Resources.PatientWithSameDataAlreadyExists;
            }
            else if (!string.IsNullOrEmpty(this.CardId) && !string.IsNullOrEmpty(existing?.CardId) &&
                     this.Model.EditPatient != null && !existing.CardId.Trim().Equals(this.Model.EditPatient.CardId?.Trim()) &&
                     existing.CardId.Trim().Equals(this.CardId.Trim()))
            {
                this.GlobalErrorString = Resources.PatientWithSameDataAlreadyExists;
            }
            else
            {
                this.GlobalErrorString = string.Empty;
            }
        }

        /// <summary>
        /// Validates the <see cref="CardId"/> and <see cref="BirthDate"/> while considering that at least one needs to be filled.
        /// </summary>
        /// <returns>A error string, if the validation failed otherwise an empty string.</returns>
        private string ValidateGroup()
        {
            if (!this.IsCardIdExternal)
            {
                return string.Empty;
            }

            if (!this.BirthDate.HasValue)
            {
                return Resources.EmptyField;
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates the first name.
        /// </summary>
        /// <returns>A error string, if the validation failed otherwise an empty string.</returns>
        private string ValidateFirstName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Validates the last name.
        /// </summary>
        /// <returns>A error string, if the validation failed otherwise an empty string.</returns>
        private string ValidateLastName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Validates the birth date.
        /// </summary>
        /// <returns>A error string, if the validation failed otherwise an empty string.</returns>
        private string ValidateBirthDate()
        {
            // An empty birth date is not an error here; whether one of card ID and birth date is
            // required is checked elsewhere.
            if (!this._birthDate.HasValue)
            {
                return string.Empty;
            }

            // Dates in the future are rejected, so the value set for unreadable text always fails
            // here.
            if (this.BirthDate < _minDateTime || this.BirthDate > DateTime.Now)
            {
                return Resources.InvalidDate;
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates the card id.
        /// </summary>
        /// <returns>A error string, if the validation failed otherwise an empty string.</returns>
        private string ValidateCardId()
        {
            string retVal = string.Empty;

            if (string.IsNullOrEmpty(this.CardId))
            {
                return retVal;
            }

            // The duplicate check runs after the format check, so its message wins when both fail.
            if (!ContainsSymbolsForName(this.CardId))
            {
                retVal = Resources.InvalidEntry;
                this.GlobalErrorString = Resources.InvalidEntry;
            }

            if (this.IsCardIdAlreadyExisting())
            {
                retVal = Resources.DoubleEntry;
                this.GlobalErrorString = Resources.DoubleEntry;
            }

            return retVal;
        }

        private void OnCancel()
        {
            this.Model.CancelPatientEdit();
            this.GlobalErrorString = string.Empty;
        }

        private void OnSave()
        {
            this.Model.EditPatient.BirthDate = this.BirthDate;
            this.Model.EditPatient.Birthplace = this.Birthplace?.Trim();
            this.Model.EditPatient.AttendingDoctorModel = this.AttendingDoctorModel;
            this.Model.EditPatient.FirstName = this.FirstName?.Trim();
            this.Model.EditPatient.LastName = this.LastName?.Trim();
            // Only the end of the card ID is trimmed, though the CardId setter already trims both
            // ends.
            this.Model.EditPatient.CardId = this.CardId?.TrimEnd();
            this.Model.EditPatient.IsCardIdExternal = this.IsCardIdExternal;
            this.Model.EditPatient.Sex = this.Sex;
            this.Model.EditPatient.InsuranceNumber = this.InsuranceNumber?.Trim();

            // The image is written back only when added or deleted in this editor, so an unchanged
            // image is never encoded again.
            if (this.WasPatientImageChanged)
            {
                var patientImage = this.PatientImage as BitmapSource;
                if (patientImage != null)
                {
                    var stream = patientImage.ToPngStream();
                    this.Model.EditPatient.PatientImage = stream;
                }
                else
                {
                    // With no image left, the stored picture is removed and the view shows the
                    // sex-based dummy.
                    this.PatientImage = this.DummyImage;
                    this.Model.EditPatient.PatientImage = null;
                }

                // Reset before saving, so a later save does not write the same image again.
                this.WasPatientImageChanged = false;
            }

            this.Model.SavePatient();
        }

        private bool CanSave()
        {
            // ValidateCardId can overwrite GlobalErrorString, so it runs before GlobalErrorString
            // is read below.
            var errorbirthday = this.ValidateBirthDate();
            var errorcardid = this.ValidateCardId();

            if (string.IsNullOrEmpty(this.LastName) || !ContainsSymbolsForName(this.LastName) || string.IsNullOrEmpty(this.FirstName) || !ContainsSymbolsForName(this.FirstName) || !string.IsNullOrEmpty(errorbirthday) || !string.IsNullOrEmpty(errorcardid))
            {
                return false;
            }

            // At least one of birth date text and card ID must be filled before saving.
            if (string.IsNullOrEmpty(this.BirthDateText) && string.IsNullOrEmpty(this.CardId))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(this.GlobalErrorString))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(this.ValidateFirstName()) || !string.IsNullOrEmpty(this.ValidateLastName()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// initializes all UI-displayed property values from the loaded edit patient in a new patient editor context.
        /// </summary>
        private void InitializePatientData()
        {
            // IsInitializing stays set until all fields are loaded so none of these assignments
            // marks the editor as changed.
            this.IsInitializing = true;
            this.HasChanged = false;
            this.BirthDate = this.Model.EditPatient?.BirthDate;
            this.Birthplace = this.Model.EditPatient != null ? this.Model.EditPatient.Birthplace : string.Empty;

            this.AttendingDoctorModel = this.Model.EditPatient?.AttendingDoctorModel;
            this.FirstName = this.Model.EditPatient != null ? this.Model.EditPatient.FirstName : string.Empty;
            this.LastName = this.Model.EditPatient != null ? this.Model.EditPatient.LastName : string.Empty;
            this.CardId = this.Model.EditPatient?.CardId;
            this.IsCardIdExternal = this.Model.EditPatient != null && this.Model.EditPatient.IsCardIdExternal;
            this.Sex = this.Model.EditPatient?.Sex ?? Sex.Unknown;
            // Raised again because the Sex setter returns early when the new patient has the same
            // sex as the previous one.
            this.RaisePropertyChanged("Sex");
            this.InsuranceNumber = this.Model.EditPatient != null ? this.Model.EditPatient.InsuranceNumber : string.Empty;
            this.PatientImage = this.Model.EditPatient != null ? this.LoadPatientImage() : null;

            // Set last; its setter assigns BirthDate again from the text, which changes nothing
            // while the value matches.
            this.BirthDateText = (this.Model.EditPatient?.BirthDate)?.ToShortDateString() ?? string.Empty;

            this.IsInitializing = false;
        }

        /// <summary>
        /// Handles the AddImageCommand.
        /// </summary>
        private void AddImage()
        {
            var dlg = new OpenFileDialog
            {
                // Set filter for file extension and default file extension 
                DefaultExt = ".*",
                Filter = Evvovik.Sidexis.Common.Resources.Properties.Resources.FileSelection_ImageFiles + "| *.jpg; *.jpeg; *.jpe; *.jfif; *.png; *.tiff; *.tif; *.bmp; *.gif"
            };
            var showDialog = dlg.ShowDialog();
            if (showDialog == null || !(bool)showDialog)
            {
                return;
            }

            // The whole file is read before the try, so a read error is not caught and logged
            // here.
            var data = File.ReadAllBytes(dlg.FileName);
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var image = ImageHelper.LoadFromRemoteStream(stream, CancellationToken.None);
                    // Frozen so the image can be used across threads and does not depend on the
                    // closed stream.
                    image.Freeze();
                    this.PatientImage = image;
                    this.WasPatientImageChanged = true;
                }
            }
            catch (Exception e)
            {
                this._logger.Error("Could not load image.", e);
            }
        }

        /// <summary>
        /// Handles the DeleteImageCommand.
        /// </summary>
        private void DeleteImage()
        {
            this.PatientImage = null;
            this.WasPatientImageChanged = true;
        }

        public ImageSource DummyImage
        {
            get
            {
                // A new dummy image is fetched on every read; if that fails, the last one loaded
                // is returned, or null before any has loaded.
                try
                {
                    this._dummyPatientImage = PatientDummyImageHelper.GetDummyImage(this.Sex);
                }
                catch (Exception e)
                {
                    this._logger.Error("Couldn't load dummy patient image.", e);
                }

                return this._dummyPatientImage;
            }
        }

        private ImageSource LoadPatientImage()
        {
            // A patient without a Guid has not been stored yet, so there is no image to load.
            if (!this.Model.EditPatient.HasPatientImage || this.Model.EditPatient.Guid == Guid.Empty)
            {
                return null;
            }

            try
            {
                var bitmapImage = ImageHelper.LoadFromRemoteStream(this.Model.EditPatient.PatientImage, CancellationToken.None);
                // Frozen image objects can be used by other threads.
                bitmapImage.Freeze();
                return bitmapImage;
            }
            catch (Exception e)
            {
                this._logger.Error("Could not load patient image.", e);
            }

            return null;
        }

        /// <summary>
        ///     handles the PropertyChanged-event of the model
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IPatientManagementModel.EditPatient)))
            {
                this.InitializePatientData();
            }
        }

        /// <summary>
        /// Called when a patient has been modified.
        /// </summary>
        /// <param name="patient">The patient that has been modified.</param>
        private void OnPatientModifiedMessage(IPatientModel patient)
        {
        }

        /// <summary>
        /// Check weather the card-ID is already occupied from another patient.
        /// </summary>
        private bool IsCardIdAlreadyExisting()
        {
            AndQueryList list = new AndQueryList();
            list.AddQueryEntry(nameof(IPatientModel.CardId), this.CardId, QueryOperator.Equals);
            var countResult = this._patientManager.GetPatientQueryCount(list);

            // Only a stored patient (Key above zero) that keeps its own card ID may be the single
            // match, so saving it unchanged is not a duplicate.
            if (this.Model.EditPatient != null && this.Model.EditPatient.Key > 0)
            {
                if (!string.IsNullOrEmpty(this.Model.EditPatient.CardId))
                {
                    if (!string.IsNullOrEmpty(this.CardId))
                    {
                        if (this.CardId == this.Model.EditPatient.CardId)
                        {
                            if (countResult == 1)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // In every other case any patient with this card ID counts as a duplicate, including
            // the edited patient when its card ID was changed back.
            return countResult > 0;
        }

        private async void LoadDoctors(VelnoLin.Business.UserManagement.Contracts.IUserManager owsUserManager)
        {
            var roleModelList = await owsUserManager.GetActiveUserModelsByRoleNameAsync(VelnoLin.Tools.Types.RoleNames.Doctor);
            this._doctorModelList.AddRange(roleModelList);
        }
    }
}
