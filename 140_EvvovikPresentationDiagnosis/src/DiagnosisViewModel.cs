/*
 * Holds the state behind the diagnosis view: the findings, the chosen doctor, tooth-region
 * collections and the commands and panels the view binds to. The constructor stores its services
 * and builds the panels and commands. It then picks a default doctor, subscribes to lock,
 * patient-registration and user-idle events, and finally calls the async registration step. Each
 * lock-change event recomputes every finding's read-only flag from the write locks held on this
 * machine. A finding may be edited only when its responsible doctor matches the selected doctor
 * and it is not read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Diagnosis.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Business.Model;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Evvovik.Presentation.MediaManagement;
using Evvovik.Diagnosis.Resources;

namespace Evvovik.Presentation.Diagnosis
{
	/// <summary>
	/// ViewModel of the diagnosis view 
	/// </summary>
	internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
	{
		private readonly object _lock = new object();
		private readonly IUIDispatcherContext _uiDispatcher;
		private readonly IDialogService _dialogService;
		private readonly IMediaSessionManager _mediaSessionManager;
		private readonly ISiteManager _siteManager;
		private readonly ILocker _locker;
		private readonly ILogger _logger;
		private readonly IFindingManager _findingManager;
		private readonly List<IFindingModel> _readLocksHeld = new List<IFindingModel>();
		private readonly Func<IFindingModel> _findingFactory;
		private readonly IOwsEventAggregator _eventAggregator;
		private AsyncSingularExecutor _singularExecutor = new AsyncSingularExecutor();
		/// <summary>
		/// The factory is called with true for the mixed collection and false for the permanent
		/// one. Each collection is built once per instance and exposed unchanged through its
		/// property.
		/// </summary>
		private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions =
			new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
		private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion =
			new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));
		/// <summary>
		/// Starts empty; nothing in the constructor fills it.
		/// </summary>
		private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions = new ObservableCollection<OdontogramAnatomicRegion>();
		private bool _isDisposed;
		private bool _isEnabled;
		/// <summary>
		/// Starts as an empty string rather than null, so ToolTip reads as empty until a value is
		/// set.
		/// </summary>
		private string _toolTip = string.Empty;
		private IDiagnosisModel _model;
		private IFindingViewModel _selectedFinding;
		private IUserModel _selectedDoctor;
		private Evvovik.Exposure.Client.OdontogramHelper _odontogramHelper;
		private ILockContainer _writeLockSelectedItem;
		private IPatientRegistrationManager _patientRegistrationManager;
		private readonly OwsWeakEventSubscriptionManager _patientRelatedSubscriptions;
		/// <summary>
		/// These tokens are the values returned by the Subscribe calls in the constructor.
		/// </summary>
		private object _localLocksChangedSubscriptionToken;
		private object _patientRegistrationChangedSubscriptionToken;
		private object _userIdleStateChangedSubscriptionToken;
		private readonly IOwsUICommand deleteCommand;
		private readonly IOwsUICommand addCommand;
		private readonly IOwsUICommand restoreCommand;
		private readonly TextSnippetPanelViewModel textSnippetPanel;
		private readonly OrderInformationPanelViewModel orderInfoPanel;
		private readonly ObservableCollection<IUserModel> doctorModels;
		private readonly ObservableCollection<IFindingViewModel> findingViewModels = new ObservableCollection<IFindingViewModel>();

		#region Cons' and Destructors

		public DiagnosisViewModel(
			IUIDispatcherContext uiDispatcher,
			IDialogService dialogService,
			IMediaSessionManager mediaSessionManager,
			ISiteManager siteManager,
			IUserManager userManager,
			ILoggerService loggerService,
			ILocker locker,
			IOwsEventAggregator eventAggregator,
			IFindingManager findingManager,
			Func<IFindingModel> findingFactory,
			IPatientRegistrationManager patientRegistrationManager
		)
		{
			_uiDispatcher = uiDispatcher;
			_dialogService = dialogService;
			_mediaSessionManager = mediaSessionManager;
			_siteManager = siteManager;
			_locker = locker;
			_findingManager = findingManager;
			_findingFactory = findingFactory;
			// The logger is requested for the runtime type, so log entries carry this view model's
			// type.
			_logger = loggerService.GetLogger(GetType());
			_eventAggregator = eventAggregator;

			_patientRegistrationManager = patientRegistrationManager;

			// The panel receives this view model as its first argument, together with the logger
			// service and the dialog service.
			textSnippetPanel = new TextSnippetPanelViewModel(
				this,
				loggerService,
				_dialogService);

			// The FDI chart flag is a bool passed by value, so the panel keeps the setting as it
			// was at construction.
			orderInfoPanel = new OrderInformationPanelViewModel(_siteManager.IsDentalChartFDI);

			// Delete and restore take the finding view model as their parameter, while add takes
			// none. Restore is built without a can-execute predicate.
			this.deleteCommand = new OwsUICommand<IFindingViewModel>(this.DoDeleteFinding, this.CanDeleteFinding);
			this.addCommand = new OwsUICommand(this.DoAddFinding, this.CanAddFinding);
			this.restoreCommand = new OwsUICommand<IFindingViewModel>(this.DoRestoreViewState);

			// If the site configuration has no default user, Guid.Empty is used instead. That
			// normally matches no doctor, so the first doctor in the list is chosen below.
			var defaultUserGuid = siteManager.LoadConfiguration().DefaultUserGuid ?? Guid.Empty;

			doctorModels = new ObservableCollection<IUserModel>(userManager.GetActiveUserModelsByRoleName(RoleNames.Doctor));
			// If no active doctors come back, _selectedDoctor stays null.
			// FindingWithMatchingDoctorSelected then returns false for every finding.
			if (DoctorModelList.IsNullOrEmpty()) 
			{
				_logger.Error("No Active Users with Doctor-Role could be retrieved! SelectedDoctor cannot be set!");
			}
			else
			{
				// SingleOrDefault throws if two doctors share the default Guid. If the Guid is not
				// in the list, the first doctor is taken; for example, with doctors X and Y and an
				// unknown default, X is selected.
				_selectedDoctor = DoctorModelList.SingleOrDefault(x => x.Guid == defaultUserGuid) ?? DoctorModelList.First();
			}

			// Lock changes are handled with the default thread option. Patient-registration
			// changes are marshalled to the main thread.
			_localLocksChangedSubscriptionToken = _eventAggregator.GetEvent<LockInfosChangedEvent>()
				.Subscribe(OnLocalLocksChanged, OwsThreadOption.Default);

			_patientRegistrationChangedSubscriptionToken = _eventAggregator.GetEvent<PatientRegistrationChangedEvent>()
				.Subscribe(OnPatientRegistrationChanged, OwsThreadOption.MainThread);

			_userIdleStateChangedSubscriptionToken = _eventAggregator.GetEvent<UserIdleStateChangedEvent>()
				.Subscribe(OnUserIdleStateChangedEventReceived, OwsThreadOption.Default);

			_patientRelatedSubscriptions = new OwsWeakEventSubscriptionManager(this, _eventAggregator);

			// Called last, after every field, command, panel and subscription above has been
			// assigned.
			RegisterForNotificationsAndEventsAsync();
		}

		private void OnLocalLocksChanged(LockInfosChangedEventArgs payload)
		{
			UpdateReadOnlyState();
		}

		private void UpdateReadOnlyState()
		{
			// Every flag is cleared first so that a released lock also clears the read-only state.
			// For example, with findings A, B and C and a write lock held only on B, B ends up
			// true and A and C false.
			foreach (var finding in Findings)
			{
				finding.IsReadOnlyActive = false;
			}

			// Only write locks held at machine scope count, and read locks are filtered out. The
			// Where is deferred, so its filter runs again inside each Any call below.
			var lockInfos = _locker.GetHeldLocks(Findings.Select(x => x.Finding.Guid), LockOwnerScope.Machine).Where(x => x.LockType == LockType.Write);

			foreach (var finding in Findings.Where(f => lockInfos.Any(l => l.InstanceId == f.Finding.Guid)))
			{
				// if a lock is held the entity is in ReadOnly mode
				finding.IsReadOnlyActive = true;
			}

			// The view is told to re-evaluate modification rights whenever a finding is selected,
			// so it follows the selected finding becoming read-only as well as editable again.
			if (!(_selectedFinding is null))
			{
				RaisePropertyChanged("IsFindingModificationEnabled");
			}
		}

		#endregion

		#region IFindingViewModel

		public IOwsUICommand DeleteFindingCommand => deleteCommand;

		public IOwsUICommand AddFindingCommand => addCommand;

		public IOwsUICommand RestoreViewStateCommand => restoreCommand;

		public bool IsEnabled
		{
			get { return _isEnabled; }
			private set
			{
				CompareSetRaiseProperty(ref _isEnabled, value, "IsEnabled");
			}
		}

		public string ToolTip { get => _toolTip as string; private set => CompareSetRaiseProperty(ref _toolTip, value); }

		public TextSnippetPanelViewModel TextSnippets => textSnippetPanel;

		/// <summary>
		/// Liefert den Wert, der angibt, ob das ausgewählte Finding zum aktuell ausgewählten Benutzer passt.
		/// </summary>
		public bool FindingWithMatchingDoctorSelected
		{
			get
			{
				// Returns false when there is no selected finding, the finding is missing, or no
				// responsible doctor is set. Doctors are compared by Guid, not by reference.
				// Because IsFindingModificationEnabled checks this first with &&, it never reads
				// IsReadOnlyActive when no finding is selected.
				var doctor = _selectedFinding?.Finding?.ResponsibleDoctor;
				if (doctor == null) return false;
				return this.SelectedDoctor?.Guid == doctor.Guid;
			}
		}

		/// <summary>
		/// Liefert den Wert, der angibt, ob das ausgewählte Finding bearbeitet werden darf
		/// </summary>
		public bool IsFindingModificationEnabled => FindingWithMatchingDoctorSelected && !_selectedFinding.IsReadOnlyActive;

		public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions => _mixedDentionRegions;

		public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion => _permanentDentionRegion;

		public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions => _selectedRegions;

		/// <summary>
		/// Returns false when Model is null or is not an IDiagnosisModel, and also when no current
		/// media base model is set.
		/// </summary>
		public bool MediaBaseModelSelected =>
			Model is IDiagnosisModel diagnosis && diagnosis.CurrentMediaBaseModel != null;

		public OrderInformationPanelViewModel OrderInformationPanelViewModel => orderInfoPanel;

		public ObservableCollection<IUserModel> DoctorModelList => doctorModels;

		public IUserModel SelectedDoctor
		{
			// The setter is public so the view can change the doctor.
			// FindingWithMatchingDoctorSelected compares against whatever value is stored here.
			get => _selectedDoctor as IUserModel;
			set => CompareSetRaiseProperty(ref _selectedDoctor, value);
		}
		#endregion
    }
}
