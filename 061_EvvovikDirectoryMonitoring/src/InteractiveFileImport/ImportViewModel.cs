namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
    using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.Progress.Contracts;

    using Evvovik.Business.Import.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;
    using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
    using Evvovik.Import.Resources.Properties;

    /// <summary>
    /// Defines the <see cref="ImportViewModel" />.
    /// </summary>
    public sealed class ImportViewModel : ViewModelBase, IImportViewModel
    {
        /// <summary>
        /// Defines the _progressSequenceFactory.
        /// </summary>
        private readonly Func<IProgressSequence> _progressSequenceFactory;

        /// <summary>
        /// Defines the _eventAggregator.
        /// </summary>
        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Defines the _duplicateChecker.
        /// </summary>
        private readonly IDuplicateChecker _duplicateChecker;

        /// <summary>
        /// Defines the _selectFilesModel.
        /// </summary>
        private readonly ISelectFilesModel _selectFilesModel;

        /// <summary>
        /// Defines the _patientManager.
        /// </summary>
        private readonly IPatientManager _patientManager;

        /// <summary>
        /// Defines the _imageRepository.
        /// </summary>
        private readonly IImageRepository _imageRepository;

        /// <summary>
        /// Defines the _patientListViewModel.
        /// </summary>
        private IPatientListViewModel _patientListViewModel;

        /// <summary>
        /// Defines the _isDisposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Defines the _model.
        /// </summary>
        private IImportModel _model;

        /// <summary>
        /// Defines the _importDuplicates.
        /// </summary>
        private bool _importDuplicates;

        /// <summary>
        /// Defines the _deleteFiles.
        /// </summary>
        private bool _deleteFiles;

        /// <summary>
        /// Defines the _progressPublisher.
        /// </summary>
        private IProgressSequence _progressPublisher;

        /// <summary>
        /// Defines the _limitationWarningTextVisibility.
        /// </summary>
        private Visibility _limitationWarningTextVisibility;

        /// <summary>
        /// Defines the _importLimitationWarningText.
        /// </summary>
        private string _importLimitationWarningText;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The eventAggregator<see cref="IOwsEventAggregator"/>.</param>
        /// <param name="duplicateChecker">The duplicateChecker<see cref="IDuplicateChecker"/>.</param>
        /// <param name="progressSequenceFactory">The progressSequenceFactory<see cref="IProgressSequence"/>.</param>
        /// <param name="selectFilesModel">The selectFilesModel<see cref="ISelectFilesModel"/>.</param>
        /// <param name="patientManager">The patientManager<see cref="IPatientManager"/>.</param>
        /// <param name="imageRepository">The imageRepository<see cref="IImageRepository"/>.</param>
        /// <param name="patientListViewModel">The patientListViewModel<see cref="IPatientListViewModel"/>.</param>
        /// <param name="userManager">The userManager<see cref="IUserManager"/>.</param>
        /// <param name="categorizedConfiguration">The categorizedConfiguration<see cref="IOwsCategorizedConfiguration"/>.</param>
        public ImportViewModel(
            IOwsEventAggregator eventAggregator,
            IDuplicateChecker duplicateChecker,
            Func<IProgressSequence> progressSequenceFactory,
            ISelectFilesModel selectFilesModel,
            IPatientManager patientManager,
            IImageRepository imageRepository,
            IPatientListViewModel patientListViewModel,
            IUserManager userManager,
            IOwsCategorizedConfiguration categorizedConfiguration)
        {
            // The user manager and configuration are exposed publicly, while the other services
            // stay private to this view model.
            UserManager = userManager;
            _eventAggregator = eventAggregator;
            _duplicateChecker = duplicateChecker;
            _progressSequenceFactory = progressSequenceFactory;
            _selectFilesModel = selectFilesModel;
            _patientManager = patientManager;
            _imageRepository = imageRepository;

            // The collection starts empty and is filled only by UpdateImportItemsEvent. It is
            // emptied again whenever an import is started or cancelled.
            MediaImportItems = new ObservableCollection<MediaImportItemViewModel>();
            // The empty array keeps RegisterPatient from failing before the view first pushes a
            // selection.
            SelectedMediaItems = new object[0];

            ImportCommand = new OwsUICommand(StartImport, CanStartImport);
            CancelCommand = new OwsUICommand(CancelImport, CanCancelImport);
            AssignImportPatientCommand = new OwsUICommand<IPatientModel>(RegisterPatient, CanRegisterPatient);

            // Both handlers run on the UI thread because they change MediaImportItems and raise
            // command changes. Dispose unsubscribes them, so the aggregator stops calling back
            // into a disposed view model.
            _eventAggregator.GetEvent<UpdateImportItemsEvent>()
                .Subscribe(UpdateImportItems, OwsThreadOption.UIThread, false);
            _eventAggregator.GetEvent<TaskRunnerStateChanged>().Subscribe(
                OnTaskRunnerStateChanged,
                OwsThreadOption.UIThread,
                false);

            // The view's patient list (111's list of the import view class, one per view model);
            // the view hands the patient chosen in it to AssignImportPatientCommand.
            PatientListViewModel = patientListViewModel;
            _ = PatientListViewModel.InitializeAsync(PatientListConfiguration.IMPORT_VIEW_CLASS);

            CategorizedConfiguration = categorizedConfiguration;
        }

        /// <summary>
        /// Gets the CategorizedConfiguration.
        /// </summary>
        public IOwsCategorizedConfiguration CategorizedConfiguration { get; }

        /// <summary>
        /// Gets the UserManager.
        /// </summary>
        public IUserManager UserManager { get; }

        /// <summary>
        /// Gets the PatientListViewModel.
        /// </summary>
        public IPatientListViewModel PatientListViewModel
        {
            get => _patientListViewModel;
            private set => CompareSetRaiseProperty(ref _patientListViewModel, value);
        }

        /// <summary>
        /// Gets the ImportCommand.
        /// </summary>
        public OwsUICommand ImportCommand { get; }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public OwsUICommand CancelCommand { get; }

        /// <summary>
        /// Gets the AssignImportPatientCommand.
        /// </summary>
        public ICommand AssignImportPatientCommand { get; }

        /// <summary>
        /// Gets the MediaImportItems.
        /// </summary>
        public ObservableCollection<MediaImportItemViewModel> MediaImportItems { get; }

        /// <summary>
        /// Gets or sets the SelectedMediaItems.
        /// </summary>
        public IList SelectedMediaItems { get; set; }

        /// <summary>
        /// Gets or sets the Model.
        /// </summary>
        public IImportModel Model
        {
            get => _model;
            set
            {
                // Setting the model resets both checkboxes to the model's defaults without raising
                // PropertyChanged, so it should happen before the view binds. A null model throws
                // here.
                _model = value;
                _importDuplicates = _model.ImportDuplicatesDefault;
                _deleteFiles = _model.DeleteFilesDefault;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ImportDuplicates.
        /// </summary>
        public bool ImportDuplicates
        {
            get => _importDuplicates;

            set
            {
                // Returning early avoids a full duplicate check, which runs on every real change.
                if (_importDuplicates == value)
                {
                    return;
                }

                // The duplicate check runs before the change notification, so that item DoImport
                // flags already match the new setting when the view refreshes.
                _importDuplicates = value;
                UpdateDuplicationState();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether DeleteFiles.
        /// </summary>
        public bool DeleteFiles
        {
            get => _deleteFiles;
            set
            {
                _deleteFiles = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ImportLimitationWarningText.
        /// </summary>
        public string ImportLimitationWarningText
        {
            get => _importLimitationWarningText;
            set => CompareSetRaiseProperty(ref _importLimitationWarningText, value);
        }

        /// <summary>
        /// Gets or sets the LimitationWarningTextVisibility.
        /// </summary>
        public Visibility LimitationWarningTextVisibility
        {
            get => _limitationWarningTextVisibility;
            set => CompareSetRaiseProperty(ref _limitationWarningTextVisibility, value, () => LimitationWarningTextVisibility);
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        /// <param name="disposing">The disposing<see cref="bool"/>.</param>
        protected override void Dispose(bool disposing)
        {
            // The guard lets Dispose be called repeatedly without unsubscribing twice or disposing
            // the provider again.
            if (!_isDisposed)
            {
                PatientListViewModel?.Dispose();
                PatientListViewModel = null;

                _eventAggregator.GetEvent<UpdateImportItemsEvent>().Unsubscribe(UpdateImportItems);
                _eventAggregator.GetEvent<TaskRunnerStateChanged>().Unsubscribe(OnTaskRunnerStateChanged);

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The AsDuplicationCheckable.
        /// </summary>
        /// <param name="mediaImportItemViewModels">The mediaImportItemViewModels<see cref="IEnumerable{MediaImportItemViewModel}"/>.</param>
        /// <returns>The <see cref="IMediaImportItem[]"/>.</returns>
        private static IMediaImportItem[] AsDuplicationCheckable(IEnumerable<MediaImportItemViewModel> mediaImportItemViewModels)
        {
            // Only valid media are checked for duplicates. Invalid items keep whatever duplication
            // type they already had.
            return mediaImportItemViewModels
                .Where(mediaImportItemViewModel => mediaImportItemViewModel.CanImport).Cast<IMediaImportItem>().ToArray();
        }

        /// <summary>
        /// The IsSelected.
        /// </summary>
        /// <param name="item">The item<see cref="MediaImportItemViewModel"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private static bool IsSelected(MediaImportItemViewModel item) => item.CanImport && item.DoImport;

        /// <summary>
        /// The CanRegisterPatient.
        /// </summary>
        /// <param name="patientModel">The patientModel<see cref="IPatientModel"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private static bool CanRegisterPatient(IPatientModel patientModel) => patientModel != null;

        /// <summary>
        /// The Flatten.
        /// </summary>
        /// <param name="selectedItem">The selectedItem<see cref="MediaInfo"/>.</param>
        /// <returns>The <see cref="IEnumerable{MediaInfo}"/>.</returns>
        private static IEnumerable<MediaInfo> Flatten(MediaInfo selectedItem) =>
            selectedItem.AsArray().Concat(
                selectedItem.Children.SelectMany(Flatten));

        /// <summary>
        /// The StartImport.
        /// </summary>
        private void StartImport()
        {
            // The check is repeated because the command can be invoked without WPF having asked
            // CanExecute first. The call also refreshes the limit warning.
            if (!CanStartImport())
            {
                return;
            }

            RequeryCommands();

            // The originals are captured before Clear, because clearing drops the wrappers that
            // hold them.
            var selectedItems = this.MediaImportItems
                .Where(IsSelected)
                .Select(mediaImportItemViewModel => mediaImportItemViewModel.MediaImportItemOriginal)
                .ToList();

            MediaImportItems.Clear();

            Model.ConfirmImport(selectedItems, DeleteFiles, ImportDuplicates);
        }

        /// <summary>
        /// The CanStartImport.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool CanStartImport()
        {
            // Limits count every nested media of the selected items, not the top-level rows.
            // Descriptors containing "SCAN" are ignored entirely, and the comparison is
            // case-insensitive through ToUpper. For example, one item holding a MAINVOLUME, two
            // VOLUMEs and a SCAN gives volumeCount 3 and nonVolumeCount 1.
            var items = this.MediaImportItems.Where(IsSelected).ToList();
            // This throws if any nested media has a null DescriptorLogicalName.
            var allItems = items.Select(mediaImportItemViewModel => mediaImportItemViewModel.MediaImportItemOriginal.MediaInfo)
                .SelectMany(Flatten)
                .Select(mediaInfo => mediaInfo.DescriptorLogicalName.ToUpper())
                .Where(descriptorLogicalName => !descriptorLogicalName.Contains("SCAN")).ToArray();

            var volumeCount = allItems.Count(descriptor => descriptor.StartsWith("XRAY3D.VOLUME") || descriptor.StartsWith("XRAY3D.MAINVOLUME"));
            var nonVolumeCount = allItems.Length - volumeCount;

            // Exceeding the limit only shows a warning; it does not itself disable the import.
            // Counts equal to the configured maximum are allowed.
            var limitExceeded = volumeCount > Model.Configuration.MaxVolumeItemsCount
                                || nonVolumeCount > Model.Configuration.MaxNonVolumeItemsCount;
            LimitationWarningTextVisibility = limitExceeded ? Visibility.Visible : Visibility.Hidden;

            if (limitExceeded)
            {
                ImportLimitationWarningText = string.Format(
                    Resources.ImportLimitWarning,
                    Model.Configuration.MaxVolumeItemsCount,
                    Model.Configuration.MaxNonVolumeItemsCount);
            }

            // An import needs at least one selected item, and every selected item must have an
            // assigned patient or valid original patient data.
            var canImport = Model.CanImport && items.Count > 0 && items.All(HasValidPatient);
            // With an empty list, the disabled message is not shown, so an empty dialog shows no
            // error. The limit warning set above stays in place.
            if (canImport || MediaImportItems.Count <= 0)
            {
                return canImport;
            }

            // This overwrites any limit warning text, so only the disabled message is visible.
            ImportLimitationWarningText = Resources.ImportDisabled;
            LimitationWarningTextVisibility = Visibility.Visible;

            return false;
        }

        /// <summary>
        /// The HasValidPatient.
        /// </summary>
        /// <param name="mediaImportItemViewModel">The mediaImportItemViewModel<see cref="MediaImportItemViewModel"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool HasValidPatient(MediaImportItemViewModel mediaImportItemViewModel)
        {
            // A manually assigned patient always counts as valid, even when the file carries no
            // patient data.
            if (mediaImportItemViewModel.AssignedPatient != null)
            {
                return true;
            }

            PatientImportInfo? originalPatient = mediaImportItemViewModel.MediaImportItemOriginal.MediaInfo.PatientInfo;

            return originalPatient != null && _patientManager.IsPatientDataValid(originalPatient.Value);
        }

        /// <summary>
        /// The CancelImport.
        /// </summary>
        private void CancelImport()
        {
            MediaImportItems.Clear();
            Model.CancelItemSelection();

            _selectFilesModel.CancelDialog();
            RequeryCommands();
        }

        /// <summary>
        /// The CanCancelImport.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool CanCancelImport() => !Model.IsImportRunning;

        /// <summary>
        /// The RegisterPatient.
        /// </summary>
        /// <param name="patientModel">The patientModel<see cref="IPatientModel"/>.</param>
        private void RegisterPatient(IPatientModel patientModel)
        {
            // Only selected rows that are valid get the patient, and they are also ticked for
            // import. Casting fails if the view puts anything other than MediaImportItemViewModel
            // into SelectedMediaItems.
            foreach (var itemViewModel in SelectedMediaItems.Cast<MediaImportItemViewModel>().Where(itemViewModel => itemViewModel.CanImport))
            {
                itemViewModel.AssignedPatient = patientModel;
                itemViewModel.DoImport = true;
            }

            // The patient change can alter which items are duplicates, so the check runs again.
            UpdateDuplicationState();
        }

        /// <summary>
        /// The UpdateImportItems.
        /// </summary>
        /// <param name="newItems">The newItems<see cref="IList{IMediaImportItem}"/>.</param>
        private void UpdateImportItems(IList<IMediaImportItem> newItems)
        {
            // Items are appended, never replaced, so repeated events accumulate rows until Clear.
            MediaImportItems.AddRange(newItems.Select(miiVm => new MediaImportItemViewModel(miiVm, this, _patientManager, _imageRepository)));
        }

        /// <summary>
        /// The OnTaskRunnerStateChanged.
        /// </summary>
        /// <param name="isRunning">The isRunning<see cref="bool"/>.</param>
        private void OnTaskRunnerStateChanged(bool isRunning)
        {
            if (isRunning)
            {
                // Only one reading-progress sequence exists at a time. Repeated "running"
                // notifications do not start another one.
                if (_progressPublisher == null)
                {
                    _progressPublisher = _progressSequenceFactory();
                    _progressPublisher.PublishStart(Resources.ReadingMediaInformationProgressShortText);
                }
            }
            else
            {
                if (_progressPublisher != null)
                {
                    _progressPublisher.PublishEnd();
                    _progressPublisher.Dispose();
                    _progressPublisher = null;
                }

                // The duplicate check runs each time the runner stops, so items added while
                // reading get their duplicate flags.
                this.UpdateDuplicationState();
            }

            RequeryCommands();
        }

        /// <summary>
        /// The UpdateDuplicationState.
        /// </summary>
        private void UpdateDuplicationState()
        {
            // A separate progress sequence is used so this check is reported apart from the
            // reading progress. It is not disposed here.
            var progressSequence = _progressSequenceFactory();

            progressSequence.PublishStart(Resources.CheckDuplicatesProgressShortText);

            this._duplicateChecker.PerformCompleteCheck(AsDuplicationCheckable(this.MediaImportItems));
            // Every flagged duplicate is forced to the current ImportDuplicates value, which
            // overrides manual toggles. Non-duplicates are left unchanged.
            foreach (var item in this.MediaImportItems.Where(item => item.MediaDuplicationType != default))
            {
                item.DoImport = ImportDuplicates;
            }

            progressSequence.PublishEnd();
        }

        /// <summary>
        /// The RequeryCommands.
        /// </summary>
        private void RequeryCommands()
        {
            ImportCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }
    }
}
