/*
 * Drives the patient-selection step of an import wizard. Initialize takes the wizard and the media
 * items, builds the found-patients list from their media infos and creates a fresh patient list.
 * When exactly one found patient is in the database and matches exactly one stored patient, it
 * keeps that patient as a preselection. The user then picks a patient, creates one in an editor,
 * or cancels. Confirming or cancelling disposes the patient list and hands control back to the
 * wizard. The selected patient and edit mode together decide the warning flag and whether the
 * select command can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;
using VelnoLin.Tools.Types;
using Evvovik.ImportModule.PatientAssignment;
using Evvovik.PatientManagement.ViewModel;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule
{
    public class PatientSelectionScreenViewModel : NotifyPropertyChangedBase
    {
        private readonly IPatientManager _patientManager;
        private readonly Func<IPatientListViewModel> _patientListViewModelFactory;
        private readonly Func<PatientEditorViewModel> _patientEditorViewModelFactory;
        /// <summary>
        /// Set only by the single-match path in Initialize. The navigation callback reads it and
        /// clears it when the list reports that navigation to its view completed.
        /// </summary>
        private IPatientModel _preSelectedPatient;

        private IPatientModel                                      _selectedPatient;
        private bool                                               _inEditMode;
        private IPatientListViewModel                              _patientListViewModel;
        private PatientEditorViewModel                             _patientEditorViewModel;
        private readonly FoundPatientsListViewModel                _foundPatientsListViewModel;
        private readonly OwsUICommand                              _createPatientCommand;
        private readonly IOwsUICommand                             _cancelDialogCommand;
        private readonly IOwsUICommand                             _selectPatientCommand;
        /// <summary>
        /// Both of these are assigned in Initialize. Initialize has to run before any command
        /// fires, because confirming and cancelling call into _importWizard.
        /// </summary>
        private          IList<IMediaImportItem>                   _processedItems;
        private          ImportWizard                              _importWizard;

        public PatientSelectionScreenViewModel(
            IPatientManager                      patientManager,
            Func<IPatientListViewModel>   patientListViewModelFactory,
            Func<PatientEditorViewModel> patientEditorViewModelFactory,
            FoundPatientsListViewModel foundPatientsListViewModel)
        {
            _patientManager             = patientManager;
            _patientListViewModelFactory   = patientListViewModelFactory;
            _patientEditorViewModelFactory = patientEditorViewModelFactory;
            _foundPatientsListViewModel    = foundPatientsListViewModel;
            // This lambda calls the parameterless overload, so the editor opens without data from
            // any import info.
            _createPatientCommand          = new OwsUICommand(u => OnCreatePatient(), u => true);
            _cancelDialogCommand           = new OwsUICommand(u => OnCancelSelection(), u => true);
            // The select command can execute only while a patient is selected and no editor is
            // open. The SelectedPatient setter raises CanExecuteChanged so that the command
            // re-evaluates this condition.
            _selectPatientCommand          = new OwsUICommand(u => OnConfirmSelection(SelectedPatient), u => SelectedPatient != null && !InEditMode);
        }

        public FoundPatientsListViewModel FoundPatientsListViewModel => _foundPatientsListViewModel;

        public IPatientListViewModel PatientListViewModel
        {
            get { return _patientListViewModel; }
            private set { CompareSetRaiseProperty(ref _patientListViewModel, value); }
        }

        public PatientEditorViewModel PatientEditorViewModel
        {
            get { return _patientEditorViewModel; }
            private set { CompareSetRaiseProperty(ref _patientEditorViewModel, value); }
        }

        public OwsUICommand CreatePatientCommand => _createPatientCommand;

        public IOwsUICommand CancelDialogCommand => _cancelDialogCommand;

        public IOwsUICommand SelectPatientCommand => _selectPatientCommand;

        public IPatientModel SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                // The setter stores the value and raises its notifications every time, even when
                // the value has not changed.
                _selectedPatient = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ShowPatientSelectionWarning));
                SelectPatientCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ShowPatientSelectionWarning
        {
            get
            {
                // The warning shows only when no patient is selected and no editor is open. For
                // example, null with InEditMode false gives true, and null with InEditMode true
                // gives false.
                if(SelectedPatient != null)
                    return false;
                return !InEditMode;
            }
        }

        public bool InEditMode
        {
            get { return _inEditMode; }
            set
            {
                CompareSetRaiseProperty(ref _inEditMode, value);
                RaisePropertyChanged(nameof(ShowPatientSelectionWarning));
            }
        }

        internal IList<IMediaImportItem> ProcessedItems
        {
            get { return _processedItems; }
            private set { _processedItems = value; }
        }

        internal void Initialize(ImportWizard importWizard, IEnumerable<IMediaImportItem> mediaImportItems)
        {
            _importWizard      = importWizard;
            _preSelectedPatient = null;
            // The items are copied into a list once, so ProcessedItems and the media infos derived
            // from them see the same items in the same order.
            ProcessedItems     = mediaImportItems.ToList();

            var importInfos  = ProcessedItems.Select(item => item.MediaInfo).ToList();

            // The method group binds to whichever OnCreatePatient overload matches the callback
            // type that FoundPatientsListViewModel.Initialize expects.
            FoundPatientsListViewModel.Initialize(importInfos, OnCreatePatient);
            // The new list instance must exist before the single-match block below writes its
            // SearchText.
            CreateAndInitializePatientListInstance();
            InEditMode      = false;
            SelectedPatient = null;
            // Preselection is tried only when exactly one patient was found across the import
            // infos. Zero found patients, or two, leave the search text and the preselection
            // untouched.
            if(FoundPatientsListViewModel.FoundPatientItemViewModels.Count == 1)
            {
                var foundPatient = FoundPatientsListViewModel.FoundPatientItemViewModels.Single();
                if(foundPatient.InDatabase)
                {
                    var patientInfo = foundPatient.PatientImportInfo;
                    // The search text is built in the form "LastName, FirstName" from the found
                    // import info.
                    PatientListViewModel.SearchText = $"{patientInfo.LastName}, {patientInfo.FirstName}";
                    var patientModels               = _patientManager.GetPatients(patientInfo).ToList();
                    // When GetPatients returns no match or several matches, nothing is
                    // preselected, but the search text set above stays in place.
                    if(patientModels.Count == 1)
                    {
                        _preSelectedPatient = patientModels.Single();
                    }
                }
            }
        }

        private void OnCreatePatient(PatientImportInfo patientImportInfo)
        {
            // A new editor is created each time it opens. The async void local function runs
            // synchronously until its first await, so the editor instance already exists before
            // InEditMode turns true.
            PatientEditorViewModel = _patientEditorViewModelFactory();
            InitializePatientEditor();
            InEditMode             = true;

            async void InitializePatientEditor()
            {
                // Exceptions thrown inside this async void function do not reach OnCreatePatient.
                await PatientEditorViewModel.InitializeAsync(patientImportInfo, OnPatientEditorClosed).ConfigureAwait(false);
            }
        }

        private void OnCreatePatient()
        {
            PatientEditorViewModel = _patientEditorViewModelFactory();
            InitializePatientEditor();
            InEditMode             = true;

            async void InitializePatientEditor()
            {
                await PatientEditorViewModel.InitializeAsync((IPatientModel)null, OnPatientEditorClosed).ConfigureAwait(false);
            }
        }

        private void OnPatientEditorClosed(IPatientModel patient)
        {
            // The editor is disposed and released before any confirmation. A non-null patient is
            // confirmed right away, which disposes the list and notifies the wizard. A null
            // patient just returns to the selection view. InEditMode is reset in both cases.
            PatientEditorViewModel?.Dispose();
            PatientEditorViewModel = null;
            if(patient != null)
            {
                OnConfirmSelection(patient);
            }
            InEditMode             = false;
        }

        private void OnConfirmSelection(IPatientModel patientModel)
        {
            // The list is disposed before the wizard is notified, and PatientListViewModel becomes
            // null here.
            DisposePatientListInstance();
            _importWizard.ConfirmPatientSelection(patientModel);
        }

        private void OnCancelSelection()
        {
            DisposePatientListInstance();
            _importWizard.CancelPatientSelection();
        }

        private void CreateAndInitializePatientListInstance()
        {
            PatientListViewModel = _patientListViewModelFactory();
            // The navigation hook is assigned before InitializeAsync starts, so any navigation
            // request the list raises from then on is handled by
            // RequestPatientListNavigationBehaviourAsync.
            PatientListViewModel.RequestNavigationBehaviourAsync = RequestPatientListNavigationBehaviourAsync;
            InitializePatientList();
            PatientListViewModel.DeletedFlag                     = null;

            async void InitializePatientList()
            {
                await PatientListViewModel.InitializeAsync(PatientListConfiguration.IMPORT_VIEW_CLASS).ConfigureAwait(false);
            }
        }

        private void DisposePatientListInstance()
        {
            // The list is disposed only if its runtime type implements IDisposable. The property
            // is set to null either way, which raises a change notification.
            switch(PatientListViewModel)
            {
                case IDisposable disposable:
                    disposable.Dispose();
                    break;
            }

            PatientListViewModel = null;
        }

        /// <summary>
        /// The callback adjusts the description in place and completes synchronously. It first
        /// applies the one-time preselection, then picks a focus behaviour based on the reason for
        /// the request.
        /// </summary>
        private Task RequestPatientListNavigationBehaviourAsync(NavigationBehaviourDescription navigationBehaviourDescription, CancellationToken cancellationToken)
        {
            if(navigationBehaviourDescription.Reason == NavigationBehaviourRequestReason.NavigationToViewCompleted)
            {
                navigationBehaviourDescription.ScrollBehaviour = ScrollBehaviour.ScrollIntoView;
                switch(navigationBehaviourDescription.Selection)
                {
                    // The preselected patient fills in only an empty selection. If the list
                    // already has a selection of its own, that selection is kept.
                    case null:
                        navigationBehaviourDescription.Selection = _preSelectedPatient;
                        break;
                }
                // The field is cleared even when it was not applied, so a later completed
                // navigation never restores the preselection.
                _preSelectedPatient = null;
            }

            switch(navigationBehaviourDescription.Reason)
            {
                case NavigationBehaviourRequestReason.NavigationToViewCompleted:
                    navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.TakeFocusOptional;
                    break;
                // After a reload, a search or a filter change, the list takes focus only under the
                // stated condition and scrolls its selection into view.
                case NavigationBehaviourRequestReason.DataReloadCompleted:
                case NavigationBehaviourRequestReason.SearchCompleted:
                case NavigationBehaviourRequestReason.FilterChanged:
                    navigationBehaviourDescription.FocusBehaviour  = FocusBehaviour.TakeFocusIfPartOfLogicalFocusScopeAndHasVisibleMarking;
                    navigationBehaviourDescription.ScrollBehaviour = ScrollBehaviour.ScrollIntoView;
                    break;
                // For any other reason, focus stays unchanged and scrolling is left as the list
                // set it.
                default:
                    navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.NoFocusChange;
                    break;
            }

            return Task.CompletedTask;
        }
    }
}
