using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.ImportModule.Comparer;
using Evvovik.ImportModule.MediaImport;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// The item chooser of one import: the gathered items with their issues, which of them are
    /// imported, and the commands to import, cancel or add more files. The wizard hands itself over
    /// with <see cref="SetParent"/> when it opens the chooser, which starts a new, empty list.
    /// </summary>
    public class ImportViewModel : NotifyPropertyChangedBase, IDisposable
    {
        private static readonly PatientImportInfoComparer PatientComparer = new PatientImportInfoComparer();

        private readonly IDuplicateChecker _duplicateChecker;
        private readonly IImageRepository _imageRepository;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IMediaFactory _mediaFactory;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly ICadCamEditorCapability _cadCamEditorCapability;
        private readonly IUserInputController _userInputController;
        private readonly SelectFilesModel _selectFilesModel;

        private ImportWizard _parent;
        private ImportItemDetailsViewModel _selectedImportItem;

        public ImportViewModel(
            IDuplicateChecker duplicateChecker,
            IImageRepository imageRepository,
            IUIDispatcherContext dispatcherContext,
            IMediaFactory mediaFactory,
            IPatientRegistrationManager patientRegistrationManager,
            ICadCamEditorCapability cadCamEditorCapability,
            IUserInputController userInputController,
            SelectFilesModel selectFilesModel)
        {
            _duplicateChecker = duplicateChecker;
            _imageRepository = imageRepository;
            _dispatcherContext = dispatcherContext;
            _mediaFactory = mediaFactory;
            _patientRegistrationManager = patientRegistrationManager;
            _cadCamEditorCapability = cadCamEditorCapability;
            _userInputController = userInputController;
            _selectFilesModel = selectFilesModel;

            ImportItems = new ObservableCollection<ImportItemDetailsViewModel>();
            ImportCommand = new OwsUICommand(DoImport, () => CanImport);
            CancelCommand = new OwsUICommand(DoCancel, () => _parent != null);
            AddMediaCommand = new OwsUICommand(DoAddMedia, () => _parent != null);
        }

        public ObservableCollection<ImportItemDetailsViewModel> ImportItems { get; }

        /// <summary>
        /// The item whose details are shown; a correction made there without "apply to all" changes
        /// only this item.
        /// </summary>
        public ImportItemDetailsViewModel SelectedImportItem
        {
            get => _selectedImportItem;
            set => CompareSetRaiseProperty(ref _selectedImportItem, value);
        }

        public int ItemsToImportCount => ImportItems.Count(item => item.DoImport);

        public bool CanImport => _parent != null && ImportItems.Any(item => item.DoImport);

        public IOwsUICommand ImportCommand { get; }

        public IOwsUICommand CancelCommand { get; }

        public IOwsUICommand AddMediaCommand { get; }

        /// <summary>
        /// Called by the wizard right after it created or took this view model; the items of an
        /// earlier import are let go.
        /// </summary>
        internal void SetParent(ImportWizard parent)
        {
            ClearItems();
            _parent = parent;
            Refresh();
        }

        /// <summary>
        /// Adds the items to the list (later drops join the running import). Each item is meant for
        /// import unless it has an issue; duplicates are then checked over the whole list.
        /// </summary>
        public void UpdateImportItems(IEnumerable<IMediaImportItem> mediaImportItems)
        {
            if (mediaImportItems == null)
            {
                return;
            }

            foreach (var mediaImportItem in mediaImportItems.Where(item => item?.MediaInfo != null))
            {
                var itemViewModel = new ImportItemDetailsViewModel(
                    mediaImportItem,
                    this,
                    _imageRepository,
                    _dispatcherContext,
                    _mediaFactory,
                    _patientRegistrationManager,
                    _cadCamEditorCapability,
                    _userInputController);
                ImportItems.Add(itemViewModel);
                itemViewModel.ManualImportStateOverride = true;
            }

            if (SelectedImportItem == null)
            {
                SelectedImportItem = ImportItems.FirstOrDefault();
            }

            UpdateDuplicationState();
        }

        /// <summary>
        /// Called by an item after its issues changed: refreshes the summary and the import command.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(ItemsToImportCount));
            RaisePropertyChanged(nameof(CanImport));
            ImportCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            AddMediaCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs the action on every item of the same original patient when applyToAllOfPatient is set
        /// (items without a usable patient match each other), otherwise on the selected item only.
        /// </summary>
        public void ApplyActionOnMatchingItems(PatientImportInfo? originalPatient, bool applyToAllOfPatient, Action<ImportItemDetailsViewModel> action)
        {
            var items = applyToAllOfPatient
                ? ImportItems.Where(item => IsSamePatient(item.OriginalPatient, originalPatient)).ToList()
                : (SelectedImportItem != null ? new List<ImportItemDetailsViewModel> { SelectedImportItem } : new List<ImportItemDetailsViewModel>());

            foreach (var item in items)
            {
                action(item);
            }

            Refresh();
        }

        /// <summary>
        /// Checks all items for duplicates again (the result can depend on the assigned patient) and
        /// recomputes their issues.
        /// </summary>
        public void UpdateDuplicationState()
        {
            if (!ImportItems.Any())
            {
                Refresh();
                return;
            }

            _duplicateChecker.PerformCompleteCheck(ImportItems.Select(item => item.MediaImportItemOriginal).ToArray());

            foreach (var item in ImportItems)
            {
                item.UpdateImportItemIssueState();
                item.RaisePropertyChangedOfDuplicationType();
            }

            Refresh();
        }

        public void Dispose()
        {
            ClearItems();
            _parent = null;
        }

        private static bool IsSamePatient(PatientImportInfo? first, PatientImportInfo? second)
        {
            if (first.HasValue != second.HasValue)
            {
                return false;
            }

            return !first.HasValue || PatientComparer.Equals(first.Value, second.Value);
        }

        private void ClearItems()
        {
            SelectedImportItem = null;
            ImportItems.Clear();
        }

        private void DoImport()
        {
            var itemsToImport = ImportItems.Where(item => item.DoImport).Select(item => item.MediaImportItemOriginal).ToList();
            var parent = _parent;
            _parent = null;
            // The chosen items' media infos are stored; the list is cleared without disposing them.
            ClearItems();
            parent.ConfirmImport(itemsToImport);
        }

        private void DoCancel()
        {
            var parent = _parent;
            _parent = null;

            foreach (var item in ImportItems)
            {
                item.Dispose();
            }

            ClearItems();
            parent.CancelItemChooser();
        }

        private void DoAddMedia()
        {
            _selectFilesModel.OpenDialog();
        }
    }
}
