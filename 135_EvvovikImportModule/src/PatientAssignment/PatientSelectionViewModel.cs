/*
 * Manages the step where imported items are matched to a patient record before import. Assigning
 * ImportItemStatus resets all state, creates a fresh PatientListDataProvider and raises change
 * notifications for every derived patient list. If the list names exactly one patient, it also
 * fills the search text and tries to preselect that patient. The cancel, select and save paths
 * each publish an event through the aggregator and then call ResetAllInternalStates, which clears
 * the selection and editor and disposes the provider. HipaaConfig is read once in the constructor
 * and then kept current through a subscription that Dispose removes.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Exceptions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.SearchDescriptors;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.ImportModule.Comparer;
using Evvovik.ImportModule.Resources;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using HipaaConfigurationChangedEvent = Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent;
using PatientCreatedEvent = Evvovik.Sidexis.Business.Common.Contracts.CommonEvents.PatientCreatedEvent;

namespace Evvovik.ImportModule.PatientAssignment
{
	public sealed class PatientSelectionViewModel : ViewModelBase, IPatientSelectionViewModel
	{

        /// <summary>
        /// Shared by GetDistinctPatients and FilterByPatientState, so import infos that this
        /// comparer treats as equal count as one patient in those lists.
        /// </summary>
        private static readonly PatientImportInfoComparer PATIENT_IMPORT_INFO_COMPARER
			= new PatientImportInfoComparer();

        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly ILoggerService _loggerService;
        private readonly INotificationReceiver _notificationReceiver;
        private readonly IPatientDataService _patientDataService;
        private readonly IPatientManager _patientManager;
        private readonly IWorkflowPhaseIndicator _workflowPhaseIndicator;

        private IOwsCategorizedConfiguration _categorizedConfiguration;
        /// <summary>
        /// Created only in SetImportItemStatusList and detached and disposed in
        /// ResetAllInternalStates and Dispose, so it is null after a cancel, select or save until
        /// the next list arrives.
        /// </summary>
        private PatientListDataProvider _patientListDataProvider;
        private HipaaConfiguration _hipaaConfig;
        /// <summary>
        /// Never null: SetImportItemStatusList replaces a null argument with an empty list.
        /// </summary>
        private IList<ImportItemStatus> _importItemStatus = new List<ImportItemStatus>();

        private bool _inEditMode;

        private bool _isDisposed;

        private IPatientModel _selectedPatient;

		public PatientSelectionViewModel
			(
			IUserManager userManager
			,IPatientManager patientManager
			, ILoggerService loggerService
			, IOwsEventAggregator eventAggregator
			, IPatientDataService patientDataService
			, IOwsCategorizedConfiguration categorizedConfiguration
			, IHipaaConfigurationGateway hipaaConfigurationGateway
			, INotificationReceiver notificationReceiver
			, IWorkflowPhaseIndicator workflowPhaseIndicator
			)
		{
			CancelDialogCommand = new OwsCommand(DoCancelDialog, CanExecuteAlways);
			CreatePatientCommand = new OwsCommand(DoCreatePatient, CanExecuteAlways);
			// Enabled through CanSelectPatient; the SelectedPatient setter calls
			// RaiseCanExecuteChanged on this command.
			SelectPatientCommand = new OwsUICommand(DoSelectPatient, CanSelectPatient);
			UserManager = userManager;
			_patientManager = patientManager;
			_loggerService = loggerService;
			_eventAggregator = eventAggregator;
			_patientDataService = patientDataService;
			_notificationReceiver = notificationReceiver;
			_workflowPhaseIndicator = workflowPhaseIndicator;
			CategorizedConfiguration = categorizedConfiguration;
			// Read once here; later changes arrive only through the HipaaConfigurationChangedEvent
			// subscription below.
			HipaaConfig = hipaaConfigurationGateway.GetHipaaConfiguration();
			_logger = _loggerService.GetLogger(GetType());
			PatientEditorViewModel = new PatientEditorViewModel(this, _patientManager, UserManager, _loggerService);
			// Handled on the UI thread; Dispose unsubscribes the same handler.
			_eventAggregator.GetEvent<HipaaConfigurationChangedEvent>()
				.Subscribe(HandleHipaaConfigurationChangedEvent, OwsThreadOption.UiThread, true);
		}


		public IUserManager UserManager { get; }

		public PatientListDataProvider PatientListDataProvider
		{
			get => _patientListDataProvider;
			private set => CompareSetRaiseProperty(ref _patientListDataProvider, value);
		}


		public IOwsCategorizedConfiguration CategorizedConfiguration
		{
			get => _categorizedConfiguration;
			private set => CompareSetRaiseProperty(ref _categorizedConfiguration, value);
		}

		public HipaaConfiguration HipaaConfig
		{
			get => _hipaaConfig;
			set => CompareSetRaiseProperty(ref _hipaaConfig, value);
		}


		public IOwsCommand CancelDialogCommand { get; }

		public IOwsCommand CreatePatientCommand { get; }

		public IOwsUICommand SelectPatientCommand { get; }


		public bool InEditMode
		{
			get => _inEditMode;
			set
			{
				CompareSetRaiseProperty(ref _inEditMode, value);
				// ShowPatientSelectionWarning depends on InEditMode, so it is re-raised whenever
				// this setter runs.
				RaisePropertyChanged(nameof(ShowPatientSelectionWarning));
			}
		}

		public bool ContainsMediaWithMissingPatientInformation
		{
			// Undefined items are left out of ImportItemStatusGroupedByPatients, and this flag
			// reports whether any such items exist.
			get { return ImportItemStatus.Any(importItemStatus => importItemStatus.PatientState == PatientState.Undefined); }
		}

		public string UnIdentifiedPatientFilePathesAsSingleString
		{
			get
			{
				var unknownPatientsFilePathes = ImportItemStatus
					.Where(importItemStatus => importItemStatus.PatientState == PatientState.Undefined)
					.Select(importItemStatus => importItemStatus.FileName).ToList();
				// Aggregate without a seed throws on an empty sequence, so the empty case returns
				// early; ["a.dcm", "b.dcm"] becomes "a.dcm" + newline + "b.dcm".
				return !unknownPatientsFilePathes.Any()
					? string.Empty
					: unknownPatientsFilePathes.Aggregate((current, next) => current + Environment.NewLine + next);
			}
		}


		public IPatientModel SelectedPatient
		{
			get { return _selectedPatient; }
			set
			{
				// The callback refreshes the Select command's enabled state and the warning, both
				// of which depend on the selection.
				CompareSetRaiseProperty(ref _selectedPatient, value, null, null, nameof(SelectedPatient), () =>
				{
					SelectPatientCommand.RaiseCanExecuteChanged();
					RaisePropertyChanged(nameof(ShowPatientSelectionWarning));
				});
			}
		}

		public IPatientEditorViewModel PatientEditorViewModel { get; }


		public IList<ImportItemStatus> ImportItemStatus
		{
			get => _importItemStatus;
			set => SetImportItemStatusList(value);
		}

		public IEnumerable<ImportItemStatusDisplayClass> ImportItemStatusGroupedByPatients
		{
			get
			{
				// Grouping uses the default equality of PatientImportInfo, not
				// PATIENT_IMPORT_INFO_COMPARER. Groups are sorted by last name, then first name,
				// then birth date.
				var importItemsWithValidPatients = ImportItemStatus.Where(importItemStatus => importItemStatus.PatientState != PatientState.Undefined);

				var importItemsGroupedByPatients = importItemsWithValidPatients
					.GroupBy(importItemStatus => importItemStatus.PatientImportInfo)
					.OrderBy(groupedImportItemStatus => groupedImportItemStatus.Key.LastName)
					.ThenBy(groupedImportItemStatus => groupedImportItemStatus.Key.FirstName)
					.ThenBy(groupedImportItemStatus => groupedImportItemStatus.Key.BirthDate);

				foreach (var importItemsGroupedByPatient in importItemsGroupedByPatients)
				{
					// True only when every item in the group has state Unavailable; a single
					// Available or Duplicate item makes it false.
					var areAllImportItemStatusPatientsKnown =
						importItemsGroupedByPatient.All(importItemStatus => importItemStatus.PatientState == PatientState.Unavailable);
					var filePathes = importItemsGroupedByPatient.Select(importItemStatus => importItemStatus.FileName).ToList();
					// This is a lazy iterator, so each enumeration by a binding regroups the
					// current list.
					yield return new ImportItemStatusDisplayClass
						(importItemsGroupedByPatient.Key, filePathes, areAllImportItemStatusPatientsKnown);
				}
			}
		}

		/// <summary>
		/// Unlike the state lists below, this drops infos without both a first and a last name.
		/// Each property access builds a new list.
		/// </summary>
		public List<PatientImportInfo> DistinctPatients => GetDistinctPatients(ImportItemStatus).ToList();
		public List<PatientImportInfo> PatientsInDataBase =>
			FilterByPatientState(ImportItemStatus, PatientState.Available).ToList();

		public List<PatientImportInfo> PatientsNotInDataBase =>
			FilterByPatientState(ImportItemStatus, PatientState.Unavailable).ToList();

		public List<PatientImportInfo> PatientsInDatabaseBeingPotentialDuplicates =>
			FilterByPatientState(ImportItemStatus, PatientState.Duplicate).ToList();

		/// <summary>
		/// A warning is shown while no patient is chosen, except while the editor is open.
		/// </summary>
		public bool ShowPatientSelectionWarning => SelectedPatient == null && !InEditMode;


		/// <summary>
		/// Clears the editor fields before leaving edit mode, so reopening the editor without an
		/// import info starts empty.
		/// </summary>
		public void DoCancelEditMode()
		{
			PatientEditorViewModel.ClearPatientData();
			InEditMode = false;
		}

		public void ImportPatient(string firstName, string lastName)
		{
			// Uses exact, case-sensitive comparison of both names. If nothing matches, the editor
			// does not open.
			var firstMatchingItem = ImportItemStatus.FirstOrDefault(itemStatus =>
				IsNameMatching(itemStatus.PatientImportInfo, lastName, firstName));

			if (firstMatchingItem != null)
			{
				DoCreatePatient(firstMatchingItem.PatientImportInfo);
			}
		}

		internal void SavePatient(PatientInfo patientInfo, ImageSource patientImage)
		{
			// Besides the fields the factory takes from patientInfo, the remaining fields are
			// copied from the editor view model, and EntryDate is set to the local time of saving.
			var patientModel = _patientManager.CreatePatientModel(patientInfo);
			patientModel.CardId = patientInfo.CardId;
			patientModel.IsCardIdExternal = patientInfo.IsCardIdExternal;
			patientModel.InsuranceNumber = PatientEditorViewModel.InsuranceNumber;
			patientModel.AttendingDoctorModel = PatientEditorViewModel.AttendingDoctorModel;
			patientModel.Sex = PatientEditorViewModel.Sex;
			patientModel.EntryDate = DateTime.Now;
			patientModel.Birthplace = PatientEditorViewModel.Birthplace;

			// Only a BitmapSource is stored, converted to a PNG stream; any other ImageSource
			// leaves the patient without an image.
			if (patientImage is BitmapSource patientImageSource)
			{
				patientModel.PatientImage = patientImageSource.ToPngStream();
			}

			// An empty card id is stored as null, while a null card id stays null.
			if (patientModel.CardId != null && patientModel.CardId == string.Empty)
				patientModel.CardId = null;

			// The patient is saved before PatientCreatedEvent and PatientSelectedEvent are
			// published, and the reset runs last, so subscribers get a saved model and the view is
			// emptied afterwards.
			_patientManager.SavePatientModel(patientModel);
			_eventAggregator.GetEvent<PatientCreatedEvent>().Publish(patientModel);
			_eventAggregator.GetEvent<PatientSelectedEvent>().Publish(patientModel);

			ResetAllInternalStates();
		}

		protected override void Dispose(bool disposing)
		{
			// The guard makes the unsubscribe and provider disposal run once, while base.Dispose
			// is still called on every call.
			if (!_isDisposed)
			{
				_eventAggregator.GetEvent<HipaaConfigurationChangedEvent>()
					.Unsubscribe(HandleHipaaConfigurationChangedEvent);
				var listDataProvider = PatientListDataProvider;
				PatientListDataProvider = null;
				listDataProvider?.Dispose();
				_isDisposed = true;
			}

			base.Dispose(disposing);
		}


		private static bool CanExecuteAlways(object dummy)
		{
			return true;
		}

		private static bool HasValidName(PatientImportInfo patientImportInfo)
		{
			return patientImportInfo.LastName.IsNotNullOrWhiteSpace()
				&& patientImportInfo.FirstName.IsNotNullOrWhiteSpace();
		}

		private static bool IsNameMatching(PatientImportInfo patientImportInfo, string lastName, string firstName)
		{
			// Plain string equality: ordinal and case-sensitive, and two null names match.
			return patientImportInfo.LastName == lastName && patientImportInfo.FirstName == firstName;
		}

		private static IEnumerable<PatientImportInfo> GetDistinctPatients(
			IEnumerable<ImportItemStatus> importItemStatusList)
		{
			// A null list yields an empty sequence. Distinct runs before the name filter, so if
			// the comparer keeps a nameless info as a patient's representative, that patient is
			// dropped.
			return importItemStatusList
					?.Select(importItemStatus => importItemStatus.PatientImportInfo)
					.Distinct(PATIENT_IMPORT_INFO_COMPARER)
					.Where(HasValidName)
				   ?? Enumerable.Empty<PatientImportInfo>();
		}

		private static IEnumerable<PatientImportInfo> FilterByPatientState(
			IEnumerable<ImportItemStatus> importItemStatusList,
			PatientState patientState)
		{
			// A null list yields an empty sequence; each patient appears once per state according
			// to PATIENT_IMPORT_INFO_COMPARER.
			return importItemStatusList
					?.Where(importItemStatus => importItemStatus.PatientState == patientState)
					.Select(importItemStatus => importItemStatus.PatientImportInfo)
					.Distinct(PATIENT_IMPORT_INFO_COMPARER)
				   ?? Enumerable.Empty<PatientImportInfo>();
		}


		private bool CanSelectPatient(object dummy)
		{
			// Mirrors ShowPatientSelectionWarning: selection is possible exactly when no warning
			// is shown.
			return SelectedPatient != null && !InEditMode;
		}

		private void DoCancelDialog(object dummy) 
		{
			// Publishes true, then resets, so the provider is disposed and the selection cleared
			// after cancelling.
			_eventAggregator.GetEvent<CancelPatientSelectionEvent>().Publish(true);
			ResetAllInternalStates();
		}

		private void DoCreatePatient(object commandParameter)
		{
			// An import info prefills the editor; any other parameter, including null, clears it
			// instead.
			if (commandParameter is PatientImportInfo importInfo)
			{
				PatientEditorViewModel.LastName = importInfo.LastName;
				PatientEditorViewModel.FirstName = importInfo.FirstName;
				// Uses the current culture's short date format; a missing birth date leaves the
				// text null.
				PatientEditorViewModel.BirthDateText = importInfo.BirthDate?.ToShortDateString();
			}
			else
			{
				PatientEditorViewModel.ClearPatientData();
			}
			InEditMode = true;
		}

		private void DoSelectPatient(object dummy)
		{
			// Publishes before resetting, because the reset sets SelectedPatient to null.
			_eventAggregator.GetEvent<PatientSelectedEvent>().Publish(SelectedPatient);
			ResetAllInternalStates();
		}

		private void SetImportItemStatusList(IList<ImportItemStatus> importItemStatus)
		{
			// Reset runs before the new list is stored, so a new list never inherits a selection,
			// open editor or search provider from the previous import. The old provider is
			// disposed here.
			ResetAllInternalStates();

			// A new provider is made for each assigned list, with its role flag set from whether
			// RestRoleProvider reports the Client role.
			PatientListDataProvider = new PatientListDataProvider(_loggerService, _notificationReceiver, _patientDataService, _patientManager, RestRoleProvider.Role == Role.Client, true);
			_importItemStatus = importItemStatus ?? new List<ImportItemStatus>();
			RaisePropertyChanged(nameof(ImportItemStatus));
			RaisePropertyChanged(nameof(ImportItemStatusGroupedByPatients));
			RaisePropertyChanged(nameof(DistinctPatients));
			RaisePropertyChanged(nameof(PatientsInDataBase));
			RaisePropertyChanged(nameof(PatientsNotInDataBase));
			RaisePropertyChanged(nameof(PatientsInDatabaseBeingPotentialDuplicates));

			// SPECIAL BEHAVIOR:  If there is exactly one patient, try to select it automatically
			var distinctPatients = DistinctPatients;
			if (!IsUnique(distinctPatients))
			{
				return;
			}

			var patientInfo = distinctPatients.First();
			var patientModel = _patientManager.TryFindExistingPatient(patientInfo, out var isPatientMismatching);
			// The search text is set even when no patient gets selected; last name "Smith" and
			// first name "Ann" give "Smith, Ann".
			PatientListDataProvider.SearchText = $"{patientInfo.LastName}, {patientInfo.FirstName}";
			// A patient is selected automatically only when the lookup reports no mismatch;
			// otherwise the user picks from the prefilled search.
			if (!isPatientMismatching)
			{
				SelectedPatient = patientModel;
			}
		}

		private bool IsUnique(ICollection<PatientImportInfo> distinctPatients)
		{
			// Requires one distinct named patient plus either exactly one Available patient or at
			// least one Duplicate. A single patient whose items are all Unavailable returns false,
			// so nothing is searched or selected.
			return distinctPatients.Count == 1 && (PatientsInDataBase.Count == 1 ||
													 PatientsInDatabaseBeingPotentialDuplicates.Any());
		}

		private void ResetAllInternalStates()
		{
			InEditMode = false;
			PatientEditorViewModel.ClearPatientData();
			// Clearing the selection also disables the Select command through the SelectedPatient
			// setter.
			SelectedPatient = null;
			var listDataProvider = PatientListDataProvider;
			// The property is set to null before disposal, so bindings drop the provider before it
			// is disposed.
			PatientListDataProvider = null;
			listDataProvider?.Dispose();
		}

		private void HandleHipaaConfigurationChangedEvent(HipaaConfiguration hipaaConfiguration)
		{
			// Exceptions raised while setting HipaaConfig, including those from property change
			// handlers, are logged with the view model type and event type instead of propagating
			// to the publisher.
			try
			{
				HipaaConfig = hipaaConfiguration;
			}
			catch (Exception ex)
			{
				_logger.Error(
					$"An exception occurred in an instance of the type {GetType().FullName}"
					+ $" while handling an event of type {typeof(HipaaConfigurationChangedEvent).FullName}",
					ex);
			}
		}
	}
}
