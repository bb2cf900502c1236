/*
 * Holds the editable configuration of a scheduled raw-data eraser: its schedule, its backup path
 * and the settings of each eraser category. LoadConfiguration builds the category view models from
 * two injected internal erasers and from the eraser service. It then copies the stored activation
 * settings into backing fields and validates. Property setters mark the model modified and re-run
 * Validate, which always ends in EvaluateErrorState; that method sets Error, the global info and
 * error strings, and the run-now state of the internal categories. SaveConfiguration turns the
 * schedule back into an activation datagram and pushes it to the internal erasers and the service.
 * Editing is gated by UnlockCommand, which asks for the administrator password.
 */
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Commands;
using Evvovik.PatientManagement.Contracts;
using Evvovik.RawDataEraser.Client.Events;
using Evvovik.RawDataEraser.Client.ViewInterfaces;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Services.Common.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement;
using DialogOption = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;
using ShellDialogOption = VelnoLin.Shell.Contracts.Dialog.Option;

namespace Evvovik.RawDataEraser.Client
{
    using Evvovik.RawDataEraser.Resources.Properties;

    /// <summary>
    /// View model for the <see cref="DeleteRawDataViewModel" /> view
    /// </summary>
    public sealed class DeleteRawDataViewModel : ViewModelBase, IDeleteRawDataViewModel, ISettingsCacheHolder
    {
        #region Fields

        private readonly IDialogService _dialogService;
        private readonly IRawDataEraserService _rawDataEraserService;
        private readonly ITransitoryPatientManagementSettings _transitoryPatientManagementSettings;
        /// <summary>
        /// Keyed by the eraser's interface type; the constructor fills exactly the IMediaEraser and
        /// IPatientEraser entries, and LoadConfiguration reads both back by the same keys.
        /// </summary>
        private readonly Dictionary<Type, IEraser> _internalErasers = new Dictionary<Type, IEraser>();

        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IUserManager _userManager;
        /// <summary>
        /// Seven localized day names starting with Monday, so index 0 is Monday; the stored weekly
        /// DayOfInterval is this index plus one.
        /// </summary>
        private readonly IList<string> daysOfTheWeek = new[] { Resources.Config_DeleteRawDataRepeatMonday, Resources.Config_DeleteRawDataRepeatTuesday, Resources.Config_DeleteRawDataRepeatWednesday, Resources.Config_DeleteRawDataRepeatThursday, Resources.Config_DeleteRawDataRepeatFriday, Resources.Config_DeleteRawDataRepeatSaturday, Resources.Config_DeleteRawDataRepeatSunday }.ToList();

        private bool _isDisposed;
        private DeletionInterval _frequency;
        private int _selectedDayOfWeekIndex;
        private int _repeatMonthlyOnDay;
        private TimeSpan _repeatTimeOfDay;
        private EraserOverviewDatagram _eraserOverview;
        private string _globalErrorString;
        private string _globalInfoString;
        private string _errorHintText;
        /// <summary>
        /// Current backup-path problem; the indexer returns its Message for DeleteRawMediaPath, and
        /// while it is non-null the internal categories cannot run now.
        /// </summary>
        private CheckDirectoryError _deleteMediaPathError;
        private string _name;
        private Visibility _errorHintVisibility;
        private string _error;

        private bool _isModified;
        private bool? _isBackupEnabled;
        private string _deleteRawMediaPath;
        /// <summary>
        /// Set by LoadConfiguration when the stored path is non-blank, and set to true by Validate
        /// after a path passes the directory check.
        /// </summary>
        private bool _backupPathInitiallyValid;
        /// <summary>
        /// True when the path was just created or confirmed and not yet checked; Validate then
        /// reports a failing directory check as an error even for the persisted path, instead of
        /// downgrading it to an info message.
        /// </summary>
        private bool _isValidPathModified;
        /// <summary>
        /// Path as last loaded from the service; Validate compares the current path with it to tell
        /// a changed path from the stored one.
        /// </summary>
        private string _persistedDeleteRawMediaPath;
        /// <summary>
        /// Set from outside; a non-empty value takes precedence over every other check in Validate.
        /// </summary>
        private string _repeatTimeError;
        private string _deleteRawMediaPathTooltip;
        private bool _isEditEnabled;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Stores the services and registers the two internal erasers under their interface types.
        /// It subscribes to both category collections, creates the unlock command and runs
        /// Initialize; nothing is loaded until LoadConfiguration is called.
        /// </summary>
        public DeleteRawDataViewModel(IRawDataEraserService rawDataEraserService, ITransitoryPatientManagementSettings transitoryPatientManagementSettings, IMediaEraser mediaEraser, IPatientEraser patientEraser, IConfirmMessageController confirmMessageController, IDialogService dialogService, IUserManager userManager)
        {
            _dialogService = dialogService;
            _rawDataEraserService = rawDataEraserService;
            _transitoryPatientManagementSettings = transitoryPatientManagementSettings;
            _userManager = userManager;

            _internalErasers[typeof(IMediaEraser)] = mediaEraser;
            _internalErasers[typeof(IPatientEraser)] = patientEraser;

            _globalErrorString = string.Empty;
            _deleteMediaPathError = null;
            _backupPathInitiallyValid = false;
            // Starts true, so the first validation of a path that has not been loaded reports a
            // failing directory check as a real error.
            _isValidPathModified = true;
            // Both collections share one handler, so categories added or removed later get their
            // error and modification handlers attached or detached.
            ModuleCategories.CollectionChanged += HandleModuleCategoriesCollectionChanged;
            _confirmMessageController = confirmMessageController;
            InternalModuleCategories.CollectionChanged += HandleModuleCategoriesCollectionChanged;

            // Unlocking is only possible while Error is empty.
            UnlockCommand = new OwsCommand(OnUnlock, CanUnlock);

            Initialize();
        }

        #endregion

        #region IDeleteRawDataViewModel Members

        /// <summary>
        /// Provides all available days of the week.
        /// </summary>
        public IList<string> DaysOfTheWeek => daysOfTheWeek;

        /// <summary>
        /// The category of the model for the media module.
        /// </summary>
        public ObservableCollection<EraserDatagramViewModel> ModuleCategories { get; } = new ObservableCollection<EraserDatagramViewModel>();

        /// <summary>
        /// The category of the model for internal modules.
        /// </summary>
        public ObservableCollection<EraserDatagramViewModel> InternalModuleCategories { get; } = new ObservableCollection<EraserDatagramViewModel>();

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public IDeleteRawDataModel Model { get; set; }

        /// <summary>
        /// Generic error string for the whole Rawdata Eraser configuration
        /// </summary>
        public string GlobalErrorString
        {
            get => _globalErrorString;
            set
            {
                CompareSetRaiseProperty(ref _globalErrorString, value, nameof(GlobalErrorString));
            }
        }

        /// <summary>
        /// Generic info string for the whole Rawdata Eraser configuration
        /// </summary>
        public string GlobalInfoString
        {
            get => _globalInfoString;
            set
            {
                CompareSetRaiseProperty(ref _globalInfoString, value, nameof(GlobalInfoString));
            }
        }

        /// <summary>
        /// Frequency of the <see cref="DeleteRawDataViewModel"/>
        /// </summary>
        public DeletionInterval Frequency
        {
            get => _frequency;
            // Besides storing the value, passes PeformModificationAndValidation and a callback
            // that re-raises DeleteRawMediaPath, so the path binding refreshes when the schedule
            // type changes.
            set => CompareSetRaiseProperty(ref _frequency, value, null, PeformModificationAndValidation, nameof(Frequency), ConditionallyRaiseDeleteRawMediaPathChanged, this);
        }

        /// <summary>
        /// Command used to unlock the configuration mask
        /// </summary>
        public ICommand UnlockCommand { get; }

        /// <summary>
        /// Index of the currently selected DaysOfTheWeek index selection.
        /// </summary>
        public int SelectedDayOfWeekIndex
        {
            get => _selectedDayOfWeekIndex;
            // A different weekday only marks the configuration modified; it does not re-run
            // validation.
            set => CompareSetRaiseProperty(ref _selectedDayOfWeekIndex, value, null, () => IsModified = true, nameof(SelectedDayOfWeekIndex), null, this);
        }

        /// <summary>
        /// Can Edit
        /// </summary>
        public bool IsEditEnabled
        {
            get => this._isEditEnabled;

            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                _isEditEnabled = value;
                this.RaisePropertyChanged(nameof(IsEditEnabled));
            }
        }

        /// <summary>
        /// If configured: Day of the month on which the eraser should be started.
        /// </summary>
        public int RepeatMonthlyOnDay
        {
            get => _repeatMonthlyOnDay;
            // Stored as given; SaveConfiguration casts it to short as the monthly DayOfInterval.
            set => CompareSetRaiseProperty(ref _repeatMonthlyOnDay, value, null, () => IsModified = true, nameof(RepeatMonthlyOnDay), null, this);
        }

        /// <summary>
        /// Time of day at which the eraser should be started.
        /// </summary>
        public TimeSpan RepeatTimeOfDay
        {
            get => _repeatTimeOfDay;
            // Only hours and minutes are persisted; seconds and days of the span are dropped on
            // save.
            set => CompareSetRaiseProperty(ref _repeatTimeOfDay, value, null, () => IsModified = true, nameof(RepeatTimeOfDay), null, this);
        }

        /// <summary>
        /// The display name of the configuration.
        /// </summary>
        public string Name
        {
            get => _name;
            private set => CompareSetRaiseProperty(ref _name, value, nameof(Name));
        }

        /// <summary>
        /// The error hint text
        /// </summary>
        public string ErrorHintText
        {
            get => _errorHintText;
            private set
            {
                CompareSetRaiseProperty(ref _errorHintText, value, nameof(ErrorHintText));
            }
        }

        /// <summary>
        /// Gets/sets the visibility for the error hint text box
        /// </summary>
        public Visibility ErrorHintVisibility
        {
            get => _errorHintVisibility;
            set => CompareSetRaiseProperty(ref _errorHintVisibility, value, nameof(ErrorHintVisibility));
        }

        /// <summary>
        /// Tiggers wether to do a backup before the raw medias are deleted.
        /// </summary>
        public bool? IsBackupEnabled
        {
            get => _isBackupEnabled;
            // Null is treated as disabled by Validate and DeleteRawDataNow, but as
            // ActivationSettingsDatagram.DefaultIsBackupEnabled by SaveConfiguration. The extra
            // callback re-raises DeleteRawMediaPath so its error state is shown again.
            set => CompareSetRaiseProperty(ref _isBackupEnabled, value, null, PeformModificationAndValidation, nameof(IsBackupEnabled), () =>
            {
                // trigger click event of delete raw media path to refresh state
                this.RaisePropertyChanged(nameof(DeleteRawMediaPath));
            }, this);
        }

        /// <summary>
        /// The path to the backup location where the raw media will be moved before deleting.
        /// </summary>
        public string DeleteRawMediaPath
        {
            get => _deleteRawMediaPath;
            set
            {
                // Cleared before storing so the validation triggered by the setter treats a typed
                // path as unconfirmed. If the directory check then fails, the result is an error
                // when the path differs from the persisted one, and the "currently invalid but
                // validated" info when it matches.
                _isValidPathModified = false;

                CompareSetRaiseProperty(ref _deleteRawMediaPath, value, PeformModificationAndValidation, nameof(DeleteRawMediaPath));
                // Whether the create-directory command can run depends on the path, so the button
                // state is re-queried after every change.
                if (DeleteRawMediaPathCommand is OwsUICommand command)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The value of the tool tip of the delete raw path button.
        /// </summary>
        public string DeleteRawMediaPathTooltip
        {
            get => _deleteRawMediaPathTooltip;

            set => CompareSetRaiseProperty(ref _deleteRawMediaPathTooltip, value, nameof(DeleteRawMediaPathTooltip));
        }

        /// <summary>
        /// Indicates the the backup path is valid.
        /// </summary>
        public bool BackupPathInitiallyValid
        {
            get => _backupPathInitiallyValid;
            // Goes through PeformModificationAndValidation, so setting it from Validate marks the
            // configuration modified.
            set => CompareSetRaiseProperty(ref _backupPathInitiallyValid, value, PeformModificationAndValidation, nameof(BackupPathInitiallyValid));
        }

        /// <summary>
        /// Command used to check the delete raw media path when clicking on the corresponding button
        /// </summary>
        public ICommand DeleteRawMediaPathCommand { get; private set; }

        /// <summary>
        /// The error property
        /// </summary>
        public string Error
        {
            get => _error;
            set
            {
                CompareSetRaiseProperty(ref _error, value, nameof(Error));
            }
        }

        /// <summary>
        /// Indicates whether the properties of the datagram has been modified or not
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set => CompareSetRaiseProperty(ref _isModified, value, nameof(IsModified));
        }

        /// <summary>
        /// Gets/sets the repeat time error
        /// </summary>
        public string RepeatTimeError
        {
            get => _repeatTimeError;
            // Changing it marks the configuration modified and revalidates, because Validate
            // checks this value first.
            set => CompareSetRaiseProperty(ref _repeatTimeError, value, PeformModificationAndValidation, nameof(RepeatTimeError));
        }

        /// <summary>
        /// Indicates to show the deleted data.
        /// This loads all available patients, incl. deleted ones (calls the ShowDeletedPatientsInList of the PatientManagementModule via Business layer)
        /// Note: on each patient access the deleted data will be shown
        /// </summary>
        public bool ShowDeletedData
        {
            get => MediaFilter.ShowDeletedData;
            set
            {
                // Returns early only when both the media filter and the transitory patient setting
                // already hold the value; otherwise both are written so they stay in step.
                if (MediaFilter.ShowDeletedData == value && _transitoryPatientManagementSettings.ShowDeletedPatients == value)
                    return;

                _transitoryPatientManagementSettings.ShowDeletedPatients = value;
                MediaFilter.ShowDeletedData = value;

                RaisePropertyChanged(nameof(ShowDeletedData));
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>An error message indicating what is wrong with this object. The default is an empty string ("").</returns>
        public string this[string columnName]
        {
            get
            {
                // Only DeleteRawMediaPath can report a per-property error; every other column gets
                // an empty string.
                var propertyError = string.Empty;

                if (columnName == nameof(DeleteRawMediaPath) && _deleteMediaPathError != null)
                    return _deleteMediaPathError.Message;

                return propertyError;
            }
        }

        /// <summary>
        /// Validate and update on UI
        /// </summary>
        public void ValidateAndUpdate()
        {
            // LoadConfiguration writes several backing fields directly, bypassing notifications,
            // so every schedule and backup property is raised here after validating.
            Validate();
            RaisePropertyChanged(nameof(Frequency));
            RaisePropertyChanged(nameof(RepeatTimeOfDay));
            RaisePropertyChanged(nameof(RepeatMonthlyOnDay));
            RaisePropertyChanged(nameof(SelectedDayOfWeekIndex));
            RaisePropertyChanged(nameof(IsBackupEnabled));
            RaisePropertyChanged(nameof(DeleteRawMediaPath));
        }

        /// <summary>
        /// Reset values to saved config
        /// </summary>
        public void ResetValues()
        {
            // Re-runs Initialize only: the name is reset and DeleteRawMediaPathCommand is
            // replaced; the values themselves come back from the service only through
            // LoadConfiguration.
            Initialize();
        }

        /// <summary>
        /// Deletes the raw in each category.
        /// </summary>
        /// <param name="categoryGuid">The category id to delete the RawData</param>
        public void DeleteRawDataNow(Guid categoryGuid)
        {
            // Internal categories are searched before module categories, and the first one that
            // claims the id is used.
            var category =
                InternalModuleCategories.Concat(ModuleCategories).FirstOrDefault(viewModel =>
                    viewModel.ContainsCategoryGuid(categoryGuid));
            if (category == null)
            {
                // An id that no category claims is a caller error and throws instead of doing
                // nothing.
                throw new InvalidOperationException($"DeleteRawDataNow: Invalid category id {categoryGuid}");
            }

            // A null backup flag runs the eraser without backup; the current, possibly unsaved
            // path is passed along.
            category.RunNow(IsBackupEnabled ?? false, DeleteRawMediaPath, categoryGuid, _rawDataEraserService);
        }

        /// <summary>
        /// Loads the datagram and updates the datagram view model from configuration
        /// </summary>
        public void LoadConfiguration()
        {
            // Internal categories are rebuilt on every load from the erasers' current settings.
            InternalModuleCategories.Clear();

            var mediaEraser = _internalErasers[typeof(IMediaEraser)];
            var patientEraser = _internalErasers[typeof(IPatientEraser)];
            var internalErasers = new List<EraserDatagramViewModel>
                {
                    new InternalEraserViewModel(mediaEraser, mediaEraser.GetSettings()),
                    new InternalEraserViewModel(patientEraser, patientEraser.GetSettings())
                };

            // Handlers are attached explicitly to each new view model before it is added.
            internalErasers.ForEach(RegisterEventHandlers);
            InternalModuleCategories.AddRange(internalErasers);

            ModuleCategories.Clear();

            var categories = new List<EraserDatagramViewModel>();
            // Kept as a field because SaveConfiguration writes the new activation settings into
            // this same object; a null EraserSettings just leaves the module list empty.
            _eraserOverview = _rawDataEraserService.GetCurrentSettings();
            if (_eraserOverview.EraserSettings != null)
            {
                categories.AddRange(_eraserOverview.EraserSettings.Select(eraserDatagram => new EraserDatagramViewModel(eraserDatagram)));
            }

            categories.ForEach(RegisterEventHandlers);

            ModuleCategories.AddRange(categories);

            // Show activation tab
            var activationSettings = _eraserOverview.ActivationSettings;

            // Written to the backing field so loading neither marks the model modified nor
            // validates; the switch below reads this value back through Frequency.
            _frequency = activationSettings.DeletionInterval;

            // Seconds are always zero; for example hour 2 and minute 15 give 02:15:00.
            _repeatTimeOfDay = new TimeSpan(activationSettings.TimeOfDayHour, activationSettings.TimeOfDayMinute, 0);

            switch (Frequency)
            {
                case DeletionInterval.Monthly:
                    _repeatMonthlyOnDay = activationSettings.DayOfInterval;
                    break;
                case DeletionInterval.Weekly:
                    // The stored weekday is 1-based and the list index 0-based: a DayOfInterval of
                    // 3 selects index 2, the third entry (Wednesday).
                    _selectedDayOfWeekIndex = activationSettings.DayOfInterval - 1;
                    break;
                default:
                    // For any other interval both pickers fall back to their first value, day 1
                    // and Monday.
                    _repeatMonthlyOnDay = 1;
                    _selectedDayOfWeekIndex = 0;
                    break;
            }

            // These two go through their setters, which mark the model modified and validate;
            // IsModified is reset once loading is done.
            IsBackupEnabled = activationSettings.IsBackupEnabled;
            DeleteRawMediaPath = activationSettings.BackupPath;
            // Assigned after the path setter has run, so the validation inside that setter still
            // compares with the previous persisted path; ValidateAndUpdate below repeats it with
            // the right one.
            _persistedDeleteRawMediaPath = activationSettings.BackupPath;

            // Any non-blank stored path counts as valid initially; the directory itself is checked
            // during validation.
            _backupPathInitiallyValid = !string.IsNullOrWhiteSpace(activationSettings.BackupPath);

            if (_backupPathInitiallyValid)
            {
                _isValidPathModified = false;
            }

            // Validates with the final values and raises every bound property, because the fields
            // above were set without notifications.
            ValidateAndUpdate();
            IsModified = false;
        }

        /// <summary>
        /// Saves the datagram view model to configuration
        /// </summary>
        public void SaveConfiguration()
        {
            // Nothing is written when there is no change or when LoadConfiguration has never
            // filled the overview.
            if (!IsModified)
                return;

            if (_eraserOverview == null)
                return;

            switch (Frequency)
            {
                case DeletionInterval.Daily:
                    // Daily runs store DayOfInterval 1 with the time; for 14:30 the hour is 14 and
                    // the minute 30.
                    var settings = new ActivationSettingsDatagram
                                       {
                                           DeletionInterval = DeletionInterval.Daily,
                                           DayOfInterval = 1,
                                           TimeOfDayHour = (short)_repeatTimeOfDay.Hours,
                                           TimeOfDayMinute = (short)_repeatTimeOfDay.Minutes
                                       };
                    _eraserOverview.ActivationSettings = settings;
                    break;
                case DeletionInterval.Monthly:
                    var monthSettings = new ActivationSettingsDatagram
                                            {
                                                DeletionInterval = DeletionInterval.Monthly,
                                                DayOfInterval = (short)RepeatMonthlyOnDay,
                                                TimeOfDayHour = (short)_repeatTimeOfDay.Hours,
                                                TimeOfDayMinute = (short)_repeatTimeOfDay.Minutes
                                            };

                    _eraserOverview.ActivationSettings = monthSettings;
                    break;
                case DeletionInterval.Weekly:
                    var weekSettings = new ActivationSettingsDatagram
                                           {
                                               DeletionInterval = DeletionInterval.Weekly,
                                               DayOfInterval = (short)(SelectedDayOfWeekIndex + 1),
                                               TimeOfDayHour = (short)_repeatTimeOfDay.Hours,
                                               TimeOfDayMinute = (short)_repeatTimeOfDay.Minutes
                                           };

                    _eraserOverview.ActivationSettings = weekSettings;
                    break;
                default:
                    // Any other interval stores a fresh default datagram, so time and day values
                    // are not saved for it.
                    _eraserOverview.ActivationSettings = new ActivationSettingsDatagram();
                    break;
            }

            // Set additional data
            _eraserOverview.ActivationSettings.IsBackupEnabled = IsBackupEnabled ?? ActivationSettingsDatagram.DefaultIsBackupEnabled;
            // The path is saved even when backup is disabled, so it is kept for a later switch-on.
            _eraserOverview.ActivationSettings.BackupPath = DeleteRawMediaPath;

            // Each internal eraser persists its own datagram through its eraser; only the overview
            // goes to the raw-data eraser service.
            foreach (var internalEraserViewModel in InternalModuleCategories.OfType<InternalEraserViewModel>())
            {
                internalEraserViewModel.Eraser.UpdateSettings(internalEraserViewModel.EraserDatagram);
            }

            _rawDataEraserService.UpdateSettings(_eraserOverview);
            // Cleared only after both kinds of settings were handed on.
            IsModified = false;
        }

        public void ClearCache()
        {
            // Clearing the settings cache also locks the configuration again, so a new unlock with
            // the password is needed.
            IsEditEnabled = false;
        }

        /// <summary>
        /// Is called when the object is disposed.
        /// </summary>
        /// <param name="isDisposing">Indicates whether this method is called by the destructor or the Dispose method.</param>
        protected override void Dispose(bool isDisposing)
        {
            // Guards against unsubscribing twice when Dispose runs more than once.
            if (_isDisposed == false)
            {
                // Only ModuleCategories is unsubscribed here.
                ModuleCategories.CollectionChanged -= HandleModuleCategoriesCollectionChanged;

                _isDisposed = true;
            }
            base.Dispose(isDisposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks run in a fixed priority: repeat-time error, empty path with backup on, backup
        /// directory check, then category errors. Each result goes through EvaluateErrorState, and
        /// the first failing stage returns.
        /// </summary>
        private void Validate()
        {
            if (!string.IsNullOrEmpty(RepeatTimeError))
            {
                // The repeat-time text becomes Error, so the global info string is empty; the
                // non-null directory error still disables run-now for the internal categories.
                var repeatTimeError = new CheckDirectoryError();
                repeatTimeError.Message = Resources.Error_DeleteRawMediaPathEmpty;
                repeatTimeError.Type = CheckDirectoryErrorType.Unknown;
                EvaluateErrorState(repeatTimeError, RepeatTimeError);
                return;
            }

            var isBackupEnabled = IsBackupEnabled ?? false;
            // Only a null or empty path is caught here; a whitespace-only path falls through to
            // the directory check.
            if (string.IsNullOrEmpty(DeleteRawMediaPath) && isBackupEnabled)
            {
                var deleteRawMediaPathError = new CheckDirectoryError();
                deleteRawMediaPathError.Message = Resources.Error_DeleteRawMediaPathEmpty;
                deleteRawMediaPathError.Type = CheckDirectoryErrorType.EmptyOrWhitespaces;
                EvaluateErrorState(deleteRawMediaPathError, Resources.Error_DeleteRawMediaPathEmpty);
                return;
            }

            CheckDirectoryError internalError = null;

            // The backup path is only validated if the backup is enabled.
            if (isBackupEnabled)
            {
                // Compared without regard to case, so "D:\Backup" and "d:\backup" count as the
                // same, unchanged path.
                var isPathChanged = string.Compare(_persistedDeleteRawMediaPath, DeleteRawMediaPath, StringComparison.OrdinalIgnoreCase) != 0;
                if (!isPathChanged)
                {
                    // An unchanged path counts as confirmed, so a failing directory check on it is
                    // downgraded below instead of reported as an error.
                    _isValidPathModified = false;
                }

                var rawValidBackupPathErrors = _rawDataEraserService.CheckBackupDirectory(DeleteRawMediaPath);
                if (rawValidBackupPathErrors.Count > 0)
                {
                    // A changed path or a freshly created one with directory problems is a hard
                    // error, and only the first reported problem is shown.
                    if (_isValidPathModified || isPathChanged)
                    {
                        var firstError = rawValidBackupPathErrors.First();
                        EvaluateErrorState(firstError, firstError?.Message);
                        return;
                    }

                    // The persisted path is currently invalid but has been validated before.
                    internalError = new CheckDirectoryError();
                    internalError.Message = Resources.Error_DeleteRawMediaPathCurrentlyInvalidButValidated;
                    internalError.Type = CheckDirectoryErrorType.Redundant;
                }

                // Reached with the flag still set only when the directory check found nothing,
                // because a failing check with the flag set has already returned.
                if (_isValidPathModified)
                {
                    BackupPathInitiallyValid = true;
                    _isValidPathModified = false;
                }
            }

            // Errors of all categories are collected, module ones first, but only the first is
            // shown.
            var errors = ModuleCategories.Aggregate(new List<string>(), (result, viewModel) =>
            {
                result.AddRange(viewModel.Errors);
                return result;
            });

            var internalErrors = InternalModuleCategories.Aggregate(new List<string>(), (result, viewModel) =>
            {
                result.AddRange(viewModel.Errors);
                return result;
            });

            errors.AddRange(internalErrors);

            if (errors.Any())
            {
                EvaluateErrorState(internalError, errors.First());
                return;
            }

            // No error text: the global error clears and any downgraded path message is shown as
            // info.
            EvaluateErrorState(internalError, string.Empty);
        }

        /// <summary>
        /// Shared change callback of the editable properties: any edit marks the model modified and
        /// revalidates.
        /// </summary>
        private void PeformModificationAndValidation()
        {
            IsModified = true;
            Validate();
        }

        private void UnregisterEventHandlers(EraserDatagramViewModel eraserDatagram)
        {
            eraserDatagram.PropertyChanged -= HandleEraserDatagramPropertyChanged;
            eraserDatagram.ErrorsChanged -= HandleEraserDatagramErrorsChanged;
        }

        private void RegisterEventHandlers(EraserDatagramViewModel eraserDatagram)
        {
            eraserDatagram.ErrorsChanged += HandleEraserDatagramErrorsChanged;
            eraserDatagram.PropertyChanged += HandleEraserDatagramPropertyChanged;
        }

        private void HandleModuleCategoriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only Add and Remove are handled; Replace, Move and the Reset raised by Clear leave
            // subscriptions as they are.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (EraserDatagramViewModel eraserDatagram in args.NewItems)
                    {
                        RegisterEventHandlers(eraserDatagram);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (EraserDatagramViewModel eraserDatagram in args.OldItems)
                    {
                        UnregisterEventHandlers(eraserDatagram);
                    }
                    break;
            }
        }

        /// <summary>
        /// A category's error change can change the overall result, so the whole configuration is
        /// revalidated.
        /// </summary>
        private void HandleEraserDatagramErrorsChanged(object sender, ErrorsChangedEventArgs args)
        {
            Validate();
        }

        private void HandleEraserDatagramPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the IsModified notification of a category matters here; all other property
            // changes are ignored.
            if (args.PropertyName != nameof(IsModified))
            {
                return;
            }
               
            var eraser = sender as EraserDatagramViewModel;
            // Only sets the flag; a category going back to unmodified does not clear the overall
            // flag.
            if (eraser != null && eraser.IsModified)
            {
                IsModified = true;
            }
        }

        private void Initialize()
        {
            Name = Resources.Config_DeleteRawDataHeader;

            // The command is created here rather than in the constructor, so ResetValues replaces
            // it as well.
            DeleteRawMediaPathCommand = new OwsUICommand(DeleteRawMediaPathClicked, HandleCanExecuteDeleteRawMediaPathCommand);
        }

        /// <summary>
        /// The create-directory button is enabled only when the directory check reports a problem
        /// and the path can be resolved. An existing valid directory yields no errors, so the
        /// button is disabled with the "already exists" tooltip.
        /// </summary>
        private bool HandleCanExecuteDeleteRawMediaPathCommand()
        {
            // Cleared first so a stale tooltip does not remain once the button becomes enabled.
            this.DeleteRawMediaPathTooltip = string.Empty;

            var errors = _rawDataEraserService.CheckBackupDirectory(DeleteRawMediaPath);

            if (!errors.Any())
            {
                this.DeleteRawMediaPathTooltip = Resources.ToolTip_DirectoryAlreadyExist;
                return false;
            }

            try
            {
                // Used only to see if the path can be resolved; any exception from it disables the
                // button with the "path invalid" tooltip.
                Path.GetFullPath(DeleteRawMediaPath);

                return true;
            }
            catch (Exception)
            {
                this.DeleteRawMediaPathTooltip = Resources.ToolTip_PathInvalid;
                return false;
            }
        }

        private void DeleteRawMediaPathClicked()
        {
            try
            {
                // Stored in the backing field, bypassing the setter, so the returned path neither
                // marks the model modified nor clears the confirmed flag set next.
                _deleteRawMediaPath = _rawDataEraserService.CreateBackupDirectory(DeleteRawMediaPath);
                // Marks the new path as freshly created, so Validate treats it as confirmed and
                // sets BackupPathInitiallyValid when the check passes.
                _isValidPathModified = true;

                Validate();

                this.RaisePropertyChanged(nameof(DeleteRawMediaPath));

                var message = Resources.Msg_DirectroyCreatedSuccessfully + Environment.NewLine + Environment.NewLine + DeleteRawMediaPath;

                var errors = _rawDataEraserService.CheckBackupDirectory(DeleteRawMediaPath);
                // The success message appears only when a second check of the created directory
                // finds no problems; otherwise the errors show through validation.
                if (errors.Any())
                {
                    return;
                }

                // ReSharper disable LocalizableElement - title of message box
                _dialogService.ShowUserMessage(VelnoLin.Tools.ApplicationInfo.Product, message, OptionsIcon.Information);
                // ReSharper restore LocalizableElement - title of message box
            }
            catch (Exception ex)
            {
                // Any failure while creating or checking the directory is shown to the user as a
                // confirm message instead of propagating.
                var conformationMessage = new ConfirmMessage(ex.Message, null, false);
                _confirmMessageController.Show(conformationMessage);
            }
        }

        /// <summary>
        /// Maps one validation result to the bound state. With an empty error and a non-null
        /// directory error, its message shows as info and the global error clears; a non-empty
        /// error shows ConfigurationNotValid instead.
        /// </summary>
        private void EvaluateErrorState(CheckDirectoryError directoryError, string error)
        {
            _deleteMediaPathError = directoryError;

            Error = error;

            GlobalInfoString = string.IsNullOrEmpty(error) ? directoryError?.Message : string.Empty;
            GlobalErrorString = string.IsNullOrEmpty(error) ? string.Empty : VelnoLin.Resources.Properties.BasicResources.ConfigurationNotValid;

            // Only internal categories get their run-now state from the path result; module
            // categories are not touched.
            foreach (var moduleCategory in InternalModuleCategories.ToList())
            {
                moduleCategory.IsRunNowEnabled = directoryError == null;
            }
        }

        /// <summary>
        /// See header description <see cref="DeleteRawMediaPath"/>
        /// </summary>
        private void ConditionallyRaiseDeleteRawMediaPathChanged()
        {
            this.RaisePropertyChanged(nameof(DeleteRawMediaPath));
        }

        #region Commands

        private bool CanUnlock(object arg)
        {
            // Any validation error blocks unlocking; locking again does not depend on this.
            return string.IsNullOrEmpty(Error);
        }

        private async void OnUnlock(object parameter)
        {
            // Once editing is enabled, the same command locks again without asking for a password.
            if (IsEditEnabled)
            {
                IsEditEnabled = false;
                return;
            }

            // The rest of this method resumes on the calling UI thread. The dialogs and the
            // IsEditEnabled change below then run on that thread.
            var currentUser = await _userManager.FetchAdministratorUserAsync();

            // Without an administrator or with an empty password, a warning is shown and editing
            // stays locked.
            if (currentUser == null || currentUser.Password.IsNullOrEmpty())
            {
                var optionsDialogData = new OptionsDialogData(Resources.EnterPasswordTitle,
                                                Resources.DeleteMedia_NotAuthenticated
                                                , new[]
                                                      {
                                                      new DialogOption(VelnoLin.Resources.Properties.BasicResources.Ok,
                                                                      new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"))
                                                      },
                                                OptionsIcon.Warning);
                _dialogService.ShowOptionsDialog(optionsDialogData);
                return;
            }

            var yesOption = new ShellDialogOption(VelnoLin.Resources.Properties.BasicResources.Yes, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"));
            var noOption = new ShellDialogOption(VelnoLin.Resources.Properties.BasicResources.No, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"));

            // The administrator's stored password is handed to the dialog, along with the yes and
            // no options.
            var passwordDialogData = new PasswordDialogData(Resources.EnterPasswordTitle,
                                                 Resources.PasswordInfo,
                                                 Resources.EnterPasswordMessage,
                                                 Resources.PasswordMessage,
                                                 yesOption,
                                                 noOption,
                                                 currentUser.Password,
                                                 VelnoLin.Resources.Properties.BasicResources.PasswordDisplayModeHint,
                                                 null);

            var result = _dialogService.ShowPasswordDialog(passwordDialogData);

            // A dialog closed without a result counts as a refusal and leaves editing locked.
            IsEditEnabled = result ?? false;
        }

        #endregion
        #endregion
    }
}
