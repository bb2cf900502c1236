/*
 * Runs a three-step dialog that moves a selected medium, or its whole viewset, from the current
 * patient to another patient. The Step property holds the page being shown: first a patient list
 * from the factory, then the media selection step, then the result step. NextStepCommand moves
 * forward by comparing Step against each of these objects. Initialize must run before each use,
 * because it creates the patient list, clears the saved locks and the cached viewset flag, and
 * subscribes to list events. Edit locks on both patients are taken when the user leaves patient
 * selection, kept in fields, and reduced or released in PerformHandleClose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using VelnoLin.Tools;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using System.Linq;
using System.Windows.Media.Imaging;
using Evvovik.PatientManagement.Resources;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using AppResources = Evvovik.PatientManagement.Resources.Properties.Resources;
using Resources = VelnoLin.Resources.Properties.BasicResources;
using VelnoLin.Business.Model.Contracts.Locking;


namespace Evvovik.Presentation.PatientManagement
{
    public class MoveMediaViewModel: NotifyPropertyChangedBase, IMoveMediaViewModel
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares it; only the first instance constructed sets it, and it
        /// uses that instance's type.
        /// </summary>
        private static ILogger _logger;
        private readonly Func<IPatientListSelectionViewModel> _patientListSelectionViewModelFactory;
        private readonly IPatientManager _patientManager;
        private readonly IMediaManager _mediaManager;
        private readonly INotificationSender _notificationSender;

        private readonly IDialogService _dialogService;
        private readonly IImageRepository _imageRepository;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly MediaMovedHelper _mediaMovedHelper;
        private readonly ILocker _locker;

        /// <summary>
        /// Created once in the constructor and reused across Initialize calls; its identity is what
        /// Step is compared against.
        /// </summary>
        private readonly MoveMediaMediaSelectionStepViewModel _mediaSelectionStep;
        private readonly ResultStepViewModel _resultStep;
        /// <summary>
        /// Holds the patient list, the media selection step or the result step; navigation checks
        /// which one it is by reference equality.
        /// </summary>
        private object _step;
        private string _header;
        /// <summary>
        /// Target patient picked in the list; it is set by both selection handlers and read when
        /// locking and moving.
        /// </summary>
        private IPatientModel _patientInfo;
        private IMediaBaseModelRoot _mediaRoot;
        private string _nextStepLabel;
        private bool _isCancelVisible;

        /// <summary>
        /// Null means the viewset query has not run yet for the current _mediaRoot; Initialize sets
        /// it back to null.
        /// </summary>
        private bool? _isViewSet;

        private const string RESOURCE_KEY_NEXT_STEP_LABEL_CONFIRM = "NextStepLabelConfirm";
        private const string RESOURCE_KEY_NEXT_STEP_LABEL_CHOOSE = "NextStepLabelChoose";
        private const string RESOURCE_KEY_MOVE_MEDIA_HEADER = "MoveMediaHeader";
        private const string RESOURCE_KEY_MOVE_TEMPLATE_SELECTION_HEADER = "MoveTemplateSelectionHeader";
        private const string RESOURCE_KEY_MOVE_MEDIA_SELECTION_HEADER = "MoveMediaSelectionHeader";
        private const string RESOURCE_KEY_MOVE_MEDIA_SUCCESS_HEADER = "MoveMediaSuccessHeader";
        private const string RESOURCE_KEY_MOVE_MEDIA_FAILURE_HEADER = "MoveMediaFailureHeader";
        private const string RESOURCE_KEY_MOVE_MEDIA_RESULT_MESSAGE_SUCCESS = "MoveMediaResultMessageSuccess";
        private const string RESOURCE_KEY_MOVE_MEDIA_RESULT_MESSAGE_FAILURE = "MoveMediaResultMessageFailure";

        /// <summary>
        /// Lock ids returned by ConditionallyAcquireOrEscalateLocks; null means there is nothing to
        /// hand back on close.
        /// </summary>
        private IList<Guid> _locksToReduceOrRelease;

        /// <summary>
        /// Locks held before escalation, passed back with _locksToReduceOrRelease so the locker can
        /// restore them; both fields are set and cleared together.
        /// </summary>
        private IList<ILockInfo> _previouslyHeldLocks;

        #endregion

        public MoveMediaViewModel(
            Func<IPatientListSelectionViewModel> patientListSelectionViewModelFactory,
            IPatientManager patientManager,
            IMediaManager mediaManager,
            INotificationSender notificationSender,
            IDialogService dialogService,
            IImageRepository imageRepository,
            VelnoLin.Fundamentals.Logging.Contracts.ILoggerService loggerService,
            IViewsetQueryService viewsetQueryService,
            MediaMovedHelper mediaMovedHelper,
            ILocker locker)
        {
            _patientListSelectionViewModelFactory = patientListSelectionViewModelFactory;
            _patientManager = patientManager;
            _mediaManager = mediaManager;
            _dialogService = dialogService;
            _notificationSender = notificationSender;
            _imageRepository = imageRepository;
            _viewsetQueryService = viewsetQueryService;
            _mediaMovedHelper = mediaMovedHelper;
            _locker = locker;
            // Skipped once the static logger exists, so later instances reuse the first one.
            if (_logger == null)
            {
                _logger = loggerService.GetLogger(GetType());
            }

            _mediaSelectionStep = new MoveMediaMediaSelectionStepViewModel();

            _resultStep = new ResultStepViewModel();
            // Cancel is always executable; its visibility is controlled separately through
            // IsCancelVisible.
            CancelCommand = new OwsCommand(HandleClose, arg => { return true; });
            NextStepCommand = new OwsCommand(HandleNextStep, CanHandleNextStep);
        }

        #region Properties

        public string Header
        {
            get
            {
                return _header;
            }

            private set
            {
                CompareSetRaiseProperty(ref _header, value, nameof(Header));
            }
        }

        public string NextStepLabel
        {
            get { return _nextStepLabel; }
            set { CompareSetRaiseProperty(ref _nextStepLabel, value, nameof(NextStepLabel)); }
        }

        public object Step
        {
            get
            {
                return _step;
            }

            private set
            {
                CompareSetRaiseProperty(ref _step, value, nameof(Step));
            }
        }

        public bool IsCancelVisible
        {
            get { return _isCancelVisible; }
            set { CompareSetRaiseProperty(ref _isCancelVisible, value, nameof(IsCancelVisible)); }
        }

        public bool IsViewSet
        {
            get
            {
                // Queried once per Initialize and cached; a later call returns the cached answer
                // even if the viewset changes in the meantime.
                if (!_isViewSet.HasValue)
                    _isViewSet = _viewsetQueryService.IsMediaPartOfViewset(_mediaRoot);
                return _isViewSet.Value;
            }
        }

        public IOwsCommand CancelCommand { get; }

        public IOwsCommand NextStepCommand { get; }

        private Action CloseAction { get; set; }

        /// <summary>
        /// The list for the current dialog run; Initialize replaces it, and PerformHandleClose sets
        /// it to null before disposing the old instance.
        /// </summary>
        private IPatientListSelectionViewModel _patientSelection;

        #endregion

        #region Events

        private void SubscribePatientSelectionEvents(IPatientListSelectionViewModel patientListSelectionViewModel)
        {
            if (patientListSelectionViewModel == null)
                return;
            //With -= here is a pattern to avoid double registration
            //because this instance here is a singleton
            patientListSelectionViewModel.SelectedItemChanged -= HandleSelectedPatientChanged;
            patientListSelectionViewModel.SelectedItemChanged += HandleSelectedPatientChanged;
            // Unlike SelectedItemChanged, this handler is added here without first being removed.
            patientListSelectionViewModel.RegisterPatientRequested += HandlePatientSelectionRequest;
        }

        private void UnSubscribePatientSelectionEvents(IPatientListSelectionViewModel patientListSelectionViewModel)
        {
            if (patientListSelectionViewModel == null)
                return;
            patientListSelectionViewModel.SelectedItemChanged -= HandleSelectedPatientChanged;
            patientListSelectionViewModel.RegisterPatientRequested -= HandlePatientSelectionRequest;
        }

        /// <summary>
        /// Sets the target and advances right away if CanHandleNextStep allows it, so the user does
        /// not need to press Next; the guard compares model references, not keys.
        /// </summary>
        private void HandlePatientSelectionRequest(object sender, IPatientModel patientModel)
        {
            //ignore multiple calls from listview selection changing to the same patient
            if (_patientInfo == patientModel)
                return;
            _patientInfo = patientModel;
            if (CanHandleNextStep(null))
            {
                HandleNextStep(null);
            }
        }

        private void HandleSelectedPatientChanged(object sender, EventArgs eventArgs)
        {
            // Raising CanExecuteChanged makes the UI call CanHandleNextStep again, which enables
            // or disables Next for the new selection.
            _patientInfo = _patientSelection.SelectedPatient;
            NextStepCommand.RaiseCanExecuteChangedEvent();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a fresh patient list each time and resets navigation, lock fields, labels and
        /// the viewset cache; the move always works on the root node of selectedMedia.
        /// </summary>
        public void Initialize(Action handleClose, IMediaBaseModel selectedMedia)
        {
            _patientSelection = _patientListSelectionViewModelFactory();
            _patientSelection.IncludeDeleted = false;
            Step = _patientSelection;
            _locksToReduceOrRelease = null;
            _previouslyHeldLocks = null;
            CloseAction = handleClose;
            _mediaRoot = selectedMedia.RootNode;
            IsCancelVisible = true;
            _isViewSet = null;
            NextStepLabel = Manager.Instance.GetString(RESOURCE_KEY_NEXT_STEP_LABEL_CHOOSE);
            Header = Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_HEADER);
            SubscribePatientSelectionEvents(_patientSelection);
        }

        #endregion

        #region Event handling

        private bool CanHandleNextStep(object arg)
        {
            // On the patient page, Next is enabled only for a target whose Key differs from the
            // current patient's: current Key 5 and selected 5 gives false, selected 7 gives true.
            if (Step == _patientSelection && _patientInfo != null && _patientManager.CurrentPatientModel != null && _patientInfo.Key != _patientManager.CurrentPatientModel.Key)
                return true;
            if (Step == _mediaSelectionStep)
                return true;
            if (Step == _resultStep)
                return true;
            return false;
        }

        private void HandleNextStep(object obj)
        {
            ExecuteCommand(PerformHandleNextStep);
        }

        private void HandleClose(object obj)
        {
            ExecuteCommand(PerformHandleClose);
        }

        #endregion

        #region Steps handling

        /// <summary>
        /// Moves either only the root, when a single image is chosen, or every relevant viewset
        /// root. A LockException keeps the user on the media selection page and shows a dialog. Any
        /// other exception from MoveMedia reaches ExecuteCommand.
        /// </summary>
        private void HandleMediaSelectionStep()
        {
            IList<IMediaBaseModelRoot> mediaModels = _mediaSelectionStep.IsSingleImageSelected
                ? new List<IMediaBaseModelRoot> { _mediaRoot }
                : _mediaManager.GetAllRelevantViewsetRoots(_mediaRoot);

            bool isSuccessful;
            string resultMessage;
            bool handleLockFailure = false;
            try
            {
                // MoveMedia returning false is an ordinary failure: it still leads to the result
                // page, with the failure message and header.
                isSuccessful = _mediaManager.MoveMedia(_mediaRoot, _patientInfo, mediaModels);
                resultMessage = isSuccessful ? Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_RESULT_MESSAGE_SUCCESS) : Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_RESULT_MESSAGE_FAILURE);
            }
            catch (LockException lockException)
            {
                isSuccessful = false;
                handleLockFailure = true;
                _logger.Warn("Could not move media. Media is already open on another station and cannot be locked.",lockException);
                resultMessage = LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, mediaModels.OfType<IIdentifyable>().ToList(),lockException.BlockingLockInfos);
            }
            

            if (isSuccessful)
            {
                // Runs only after a successful move; the notification carries the current patient
                // as source, the chosen patient as target, and the Guid of each moved root.
                _mediaMovedHelper.OnMediaMoved(mediaModels);
                _notificationSender.Inform(new MediaMovedNotification(
                    sourcePatientGuid: _patientManager.CurrentPatientModel.Guid,
                    targetPatientGuid: _patientInfo.Guid,
                    mediaGuids: mediaModels.Select(mediaBaseModelRoot => mediaBaseModelRoot.Guid).ToList()));
            }

            // Initialized on every path, even though on a lock failure the result page is not
            // shown and the message goes to a dialog instead.
            _resultStep.Initialize(resultMessage);
            if (handleLockFailure)
            {
                Step = _mediaSelectionStep;
                IsCancelVisible = true;
                NextStepLabel = Manager.Instance.GetString(RESOURCE_KEY_NEXT_STEP_LABEL_CONFIRM);
                _dialogService.ShowUserMessage(Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_FAILURE_HEADER), resultMessage);
            }
            else
            {
                Step = _resultStep;
                IsCancelVisible = false;
                NextStepLabel = Manager.Instance.GetString(RESOURCE_KEY_NEXT_STEP_LABEL_CONFIRM);
                Header = isSuccessful ? Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_SUCCESS_HEADER) : Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_FAILURE_HEADER);
            }
        }

        /// <summary>
        /// Takes Edit locks on both the current and the target patient before showing the media
        /// page. If acquisition throws a LockException, the user stays on patient selection and
        /// sees a dialog. If a later step fails, the inner catch releases the new locks and clears
        /// the fields before rethrowing.
        /// </summary>
        private void HandlePatientSelectionStep()
        {
            // All viewset roots are loaded here so their previews can be shown. The media step
            // later narrows this to the root alone if a single image is chosen.
            IList<IMediaBaseModelRoot> mediaModels = _mediaManager.GetAllRelevantViewsetRoots(_mediaRoot);
            try
            {
                IDictionary<Guid, LockLevel> itemsToLockWithLevel = new Dictionary<Guid, LockLevel>() { { _patientManager.CurrentPatientModel.Guid, LockLevel.Edit }, { _patientInfo.Guid, LockLevel.Edit } };
                IList<ILockInfo> previouslyHeldLocks;
                // The out parameter and the return value are stored only after this call returns,
                // so a failed acquisition leaves both fields unchanged.
                IList<Guid> locksToReduceOrRelease = _locker.ConditionallyAcquireOrEscalateLocks(itemsToLockWithLevel, out previouslyHeldLocks);

                try
                {

                    _locksToReduceOrRelease = locksToReduceOrRelease;
                    _previouslyHeldLocks = previouslyHeldLocks;

                    // Detaches the list so that further selection changes cannot replace
                    // _patientInfo while later pages are showing.
                    UnSubscribePatientSelectionEvents(_patientSelection);
                    var previewImages = (from mediaModel in mediaModels
                                         select GetPreviewImage(mediaModel)).ToList<BitmapSource>();

                    _mediaSelectionStep.Initialize(_patientInfo,
                        previewImages);
                    // A viewset defaults to moving the whole set; a standalone medium defaults to
                    // the single image.
                    _mediaSelectionStep.IsSingleImageSelected = !IsViewSet;
                    Step = _mediaSelectionStep;
                    IsCancelVisible = true;
                    NextStepLabel = Manager.Instance.GetString(RESOURCE_KEY_NEXT_STEP_LABEL_CONFIRM);
                    // IsViewSet is read twice here, but after the first read the cached value is
                    // returned.
                    Header = IsViewSet ? Manager.Instance.GetString(RESOURCE_KEY_MOVE_TEMPLATE_SELECTION_HEADER) : Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_SELECTION_HEADER);
                }
                catch
                {
                    _previouslyHeldLocks = null;
                    _locksToReduceOrRelease = null;
                        _locker.ReduceOrReleaseLocks(locksToReduceOrRelease, previouslyHeldLocks);
                    // Rethrowing sends a LockException to the outer catch; any other exception
                    // goes up to ExecuteCommand.
                    throw;
                }
            }
            catch (LockException lockException)
            {
                _logger.Warn(string.Format("Could not write lock current patient '{0}' or selected target patient '{1}' involved in move media operation.", _patientManager.CurrentPatientModel, _patientInfo), lockException);
                string message = LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState,
                    mediaModels.OfType<IIdentifyable>().ToList(), lockException.BlockingLockInfos);
                _dialogService.ShowUserMessage(
                    Manager.Instance.GetString(RESOURCE_KEY_MOVE_MEDIA_FAILURE_HEADER),
                    message);
            }


        }
        /// <summary>
        /// Dispatches on the current page; Next on the result page closes the dialog through
        /// HandleClose, which wraps the close in ExecuteCommand again.
        /// </summary>
        private void PerformHandleNextStep()
        {
            if (Step == _patientSelection)
                HandlePatientSelectionStep();
            else if (Step == _mediaSelectionStep)
                HandleMediaSelectionStep();
            else if (Step == _resultStep)
                HandleClose(null);
        }

        /// <summary>
        /// Copies the lock fields and clears them before releasing, so a second close finds null
        /// and does not release again; nothing is released unless both lists were saved. The list
        /// is detached and set to null before CloseAction runs, and the finally block disposes it
        /// even if CloseAction throws.
        /// </summary>
        private void PerformHandleClose()
        {
            IList<Guid> lockGuids = _locksToReduceOrRelease;
            IList<ILockInfo> previouslyHeldLocks = _previouslyHeldLocks;
            _previouslyHeldLocks = null;
            _locksToReduceOrRelease = null;
            if (lockGuids != null && previouslyHeldLocks != null)
            {
                _locker.ReduceOrReleaseLocks(lockGuids, previouslyHeldLocks);
            }
            var tmpPs = _patientSelection;
            _patientSelection = null;
            UnSubscribePatientSelectionEvents(tmpPs);
            if (tmpPs!=null)
                tmpPs.SelectInitialPatient = false;
            try
            {
                CloseAction?.Invoke();
            }
            finally
            {
                (tmpPs as IDisposable)?.Dispose();
            }
        }

        #endregion

        #region Common methods

        /// <summary>
        /// Uses the root's own PreviewFilePath if it is non-empty, otherwise the first non-empty
        /// path among the root and its children. The cast throws if the model does not implement
        /// IMediaBaseModelInternal. filePath is null when no path is found.
        /// </summary>
        private BitmapImage GetPreviewImage(IMediaBaseModelRoot mediaBaseModel)
        {
            var mediaBase = ((IMediaBaseModelInternal)mediaBaseModel).MediaBase;
            var filePath = mediaBase.PreviewFilePath.IsNotNullOrEmpty()
                ? mediaBase.PreviewFilePath
                : mediaBaseModel.GetSelfAndAllChildrenModels()
                    .OfType<IMediaBaseModelInternal>().Select(medium => medium.MediaBase.PreviewFilePath)
                    .FirstOrDefault(path => path.IsNotNullOrEmpty());
            var image = _imageRepository.GetPreviewImage(filePath);
            return image;
        }

        /// <summary>
        /// A blank or whitespace title or message is replaced by the default resource text, and the
        /// dialog offers a single OK option.
        /// </summary>
        private void ShowUserMessage(string title, string message)
        {
            var optionsDialogData = new OptionsDialogData(string.IsNullOrWhiteSpace(title) ? AppResources.DefaultMessageTitle : title,
                string.IsNullOrWhiteSpace(message) ? AppResources.DefaultMessage : message,
                options: new Option[]
                {
                    new Option(Resources.Ok)
                });
            _dialogService.ShowOptionsDialog(optionsDialogData);
        }

        /// <summary>
        /// commandMethodName comes from ExecuteCommand, so the log names the command handler,
        /// HandleNextStep or HandleClose, rather than this method.
        /// </summary>
        private void TraceCommandUsageException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
            ShowUserMessage(AppResources.WarningMessageTitle, 
                string.Format(AppResources.WarningMessageOnError, exception.Message));
        }

        /// <summary>
        /// Catches every exception from the step logic so a failing command produces a log entry
        /// and a warning dialog instead of an unhandled exception; callingMethodName is filled in
        /// by the compiler with the caller's name.
        /// </summary>
        private void ExecuteCommand(Action action, [CallerMemberName] string callingMethodName = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                TraceCommandUsageException(ex, callingMethodName);
            }
        }

        #endregion
    }
}
