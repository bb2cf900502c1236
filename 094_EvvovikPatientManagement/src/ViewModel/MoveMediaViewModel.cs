using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.Model;
using OptionsIcon = VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon;

namespace Evvovik.PatientManagement.ViewModel
{
	/// <summary>
	/// Provides the corresponding ViewModel to a MoveMediaView
	/// </summary>
	public class MoveMediaViewModel : INotifyPropertyChanged, IDisposable
	{
		#region Fields

		private static ILogger _logger;

		private readonly MoveMediaPatientSelectionStepViewModel _patientSelectionStep;
		private readonly IPatientRegistrationManager _patientRegistrationManager;
		private readonly IMediaManager _mediaManager;
		private readonly PatientManagementUiInteractionService _uiInteractionService;
		private readonly IImageRepository _imageRepository;
		private readonly IViewsetQueryService _viewsetQueryService;
		private readonly MediaMovedHelper _mediaMovedHelper;
		private readonly ILocker _locker;
		private readonly IPatientManager _patientManager;

		private readonly MoveMediaMediaSelectionStepViewModel _mediaSelectionStep;
		private readonly MoveMediaResultStepViewModel _moveMediaResultStep;
		private object _step;
		private string _header;
		private IPatientModel _patientInfo;
		private IMediaBaseModelRoot _mediaRoot;
		private string _nextStepLabel;
		private bool _isCancelVisible;
		private bool? _isViewSet;
		private ILockContainer _lockContainer;

		#endregion

		#region Events

		/// <inheritdoc />
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		/// <summary>
		///   Gets the header text of the current step.
		/// </summary>
		public string Header
		{
			get => _header;
			private set
			{
				if (_header == value)
				{
					return;
				}

				_header = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets the label of the next control step as string which is bound to the next button.
		/// </summary>
		public string NextStepLabel
		{
			get => _nextStepLabel;
			set
			{
				if (_nextStepLabel == value)
				{
					return;
				}

				_nextStepLabel = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets the current control as step.
		/// </summary>
		public object Step
		{
			get => _step;
			private set
			{
				if (_step == value)
				{
					return;
				}

				_step = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets a value indicating wehter the cancel button is visible.
		/// </summary>
		public bool IsCancelVisible
		{
			get => _isCancelVisible;
			set
			{
				if (_isCancelVisible == value)
				{
					return;
				}

				_isCancelVisible = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		///   Gets a value indicating the involved media is part of a viewset.
		/// </summary>
		public bool IsViewSet
		{
			get
			{
				// The viewset check is cached in a nullable flag; Initialize resets it to null so
				// a new media root is queried again.
				if (_isViewSet == null)
				{
					_isViewSet = _viewsetQueryService.IsMediaPartOfViewset(_mediaRoot);
				}

				return _isViewSet.Value;
			}
		}

		/// <summary>
		/// Gets the command which is execute when the CancelButton is pressed.
		/// </summary>
		public IOwsCommand CancelCommand { get; }

		/// <summary>
		/// Gets the command which is execute when the NextButton is pressed.
		/// </summary>
		public IOwsCommand NextStepCommand { get; }

		private Action CloseAction
		{
			get;
			set;
		}

		#endregion

		#region Constructors

		/// <summary>
		///   Initializes a new instance of the <see cref="MoveMediaViewModel"/> class.
		/// </summary>
		public MoveMediaViewModel(MoveMediaPatientSelectionStepViewModel patientSelectionStep, IPatientRegistrationManager patientRegistrationManager, IMediaManager mediaManager, PatientManagementUiInteractionService uiInteractionService, IImageRepository imageRepository, ILoggerService loggerService, IViewsetQueryService viewsetQueryService, MediaMovedHelper mediaMovedHelper, ILocker locker, IPatientManager patientManager)
		{
			_patientSelectionStep = patientSelectionStep;
			_patientRegistrationManager = patientRegistrationManager;
			_mediaManager = mediaManager;
			_uiInteractionService = uiInteractionService;
			_imageRepository = imageRepository;
			_viewsetQueryService = viewsetQueryService;
			_mediaMovedHelper = mediaMovedHelper;
			_locker = locker;
			_patientManager = patientManager;
			// The logger is static, so the first instance's logger is reused by every later
			// instance; ??= keeps later constructions from replacing it.
			_logger ??= loggerService.GetLogger(GetType());

			_patientSelectionStep.SelectedPatientChanged += OnSelectedPatientChanged;
			_patientSelectionStep.PatientConfirmed += OnPatientConfirmed;

			_mediaSelectionStep = new MoveMediaMediaSelectionStepViewModel();
			_moveMediaResultStep = new MoveMediaResultStepViewModel();

			NextStepCommand = new OwsCommand(OnExecuteNextStep, CanExecuteNextStep);
			CancelCommand = new OwsCommand(OnClose, _ => true); // Cancel button is always available
		}

		#endregion

		/// <summary>
		/// Initializes the ViewModel
		/// </summary>
		/// <param name="closeAction">A method to perform a close of the corresponding VM</param>
		/// <param name="selectedMedia">The media tree which should be moved to another patient.</param>
		public void Initialize(Action closeAction, IMediaBaseModel selectedMedia)
		{
			CloseAction = closeAction;

			// Go back to first step if open
			_patientSelectionStep.Initialize();
			Step = _patientSelectionStep;
			// The root node is stored rather than the selected node, so the move and viewset
			// checks always work on the whole media tree.
			_mediaRoot = selectedMedia.RootNode;

			IsCancelVisible = true;
			NextStepLabel = Resources.Manager.Instance.GetString("NextStepLabelChoose");
			Header = Resources.Manager.Instance.GetString("MoveMediaHeader");
			// Resetting the cache here keeps IsViewSet from returning the answer for the media of
			// an earlier run.
			_isViewSet = null;
		}

		/// <summary>
		/// Disposes the viewmodel and its unmanaged resources
		/// </summary>
		public void Dispose()
		{
			_patientSelectionStep.SelectedPatientChanged -= OnSelectedPatientChanged;
			_patientSelectionStep.PatientConfirmed -= OnPatientConfirmed;

			_patientSelectionStep.Dispose();
			// The lock container may still be held if the view is disposed without passing through
			// OnClose; null-conditional disposal makes a second release harmless.
			_lockContainer?.Dispose();
			_lockContainer = null;
		}

		#region Private Query-Methods

		private bool CanExecuteNextStep(object arg)
		{
			// Moving is only offered when a target is chosen, a patient is registered, and the
			// target differs from the registered patient, because both are locked and media cannot
			// move onto its own patient.
			if (Step == _patientSelectionStep
				&& _patientInfo != null
				&& _patientRegistrationManager.RegisteredPatient != null
				&& _patientInfo.Key != _patientRegistrationManager.RegisteredPatient.Key)
			{
				return true;
			}

			if (Step == _mediaSelectionStep)
			{
				return true;
			}

			return Step == _moveMediaResultStep;
		}

		#endregion

		#region Command-Methods

		private void OnExecuteNextStep(object parameter)
		{
			_uiInteractionService.ExecuteProtected(() =>
			{
				// The relevant viewset roots are computed on every step, so the lock message,
				// previews and the move itself all use the same list for that click.
				var mediaBaseModelRoots = _mediaManager.GetAllRelevantViewsetRoots(_mediaRoot);

				/* The order of these cases is important, since going from PatientSelectionStep to MediaSelectionStep is only
				 allowed for a registered patient. If the user is not registeret, MediaSelection would be triggered. However,
				 the bool flag wouldn't be reset to false. */
				if (Step == _patientSelectionStep)
				{
					ConfirmPatientSelectionStep(mediaBaseModelRoots);
					return;
				}

				if (Step == _mediaSelectionStep)
				{
					ConfirmMediaSelectionStep(_mediaSelectionStep.IsSingleImageSelected
						? new List<IMediaBaseModelRoot> { _mediaRoot }
						: mediaBaseModelRoots);
					return;
				}

				if (Step == _moveMediaResultStep)
				{
					OnClose(null); // Close move media view after final step
				}
			}, null);
		}

		private void OnClose(object parameter)
		{
			// Locks are released before the close action runs, so other stations can use both
			// patients as soon as the dialog goes away.
			_lockContainer?.Dispose();
			_lockContainer = null;

			CloseAction?.Invoke();
		}

		private void ConfirmMediaSelectionStep(IList<IMediaBaseModelRoot> mediaBaseModelRoots)
		{
			string message;
			bool success;
			bool lockFailed;

			try
			{
				// Patients can still be in deleted state at this point if they were not actually deleted by another vm
				// but another user. In this case they must be undeleted before moving the media.
				if (_patientInfo.IsDeleted)
				{
					_patientManager.UndeletePatient(_patientInfo);
				}

				success = _mediaManager.MoveMedia(_mediaRoot, _patientInfo, mediaBaseModelRoots);
				lockFailed = false;

				// A false result from MoveMedia is a normal failure that still leads to the result
				// step; only a LockException keeps the user on the selection step.
				message = success
					? Resources.Manager.Instance.GetString("MoveMediaResultMessageSuccess")
					: Resources.Manager.Instance.GetString("MoveMediaResultMessageFailure");
			}
			catch (LockException ex)
			{
				success = false;
				lockFailed = true;

				_logger.Warn("Could not move media. Media is already open on another station and cannot be locked.", ex);

				// The message names the roots being moved and the locks that blocked them, so the
				// user can see which media is open elsewhere.
				message = LockerDefinitions.CreateLockFailedMessage(
					ex.LockerValidationState,
					ex.BlockingLockInfos);
			}

			// Inform receiver about moved media
			if (success)
			{
				// Receivers are told only after a successful move, never after a failure or lock
				// conflict.
				_mediaMovedHelper.OnMediaMoved(mediaBaseModelRoots);
			}

			// Initialize result step
			_moveMediaResultStep.Initialize(message);

			// If a locking occured, we go back to the mediaSelectionstep.
			if (lockFailed)
			{
				// Display result page on the same page again.
				Step = _mediaSelectionStep;
				// After a lock conflict the user stays on the selection step with Cancel still
				// shown, so the move can be retried without choosing the patient again.
				IsCancelVisible = true;
				NextStepLabel = Resources.Manager.Instance.GetString("NextStepLabelConfirm");

				_uiInteractionService.ShowUserMessage(Resources.Manager.Instance.GetString("MoveMediaFailureHeader"), message, OptionsIcon.Error);
			}
			else
			{
				// Go to final result step.
				Step = _moveMediaResultStep;
				// Cancel is hidden on the result step because the move has already happened; the
				// next button then only closes the dialog.
				IsCancelVisible = false;
				NextStepLabel = Resources.Manager.Instance.GetString("NextStepLabelConfirm");
				Header = success
					? Resources.Manager.Instance.GetString("MoveMediaSuccessHeader")
					: Resources.Manager.Instance.GetString("MoveMediaFailureHeader");
			}
		}

		private void ConfirmPatientSelectionStep(IList<IMediaBaseModelRoot> mediaBaseModelRoots)
		{
			try
			{
				// Lock current and target patient to detect concurrency cases sooner.
				_lockContainer = _locker.Acquire(new List<LockRequest>()
				{
					new (_patientRegistrationManager.RegisteredPatient.Guid, LockLevel.Write, LockType.Write),
					new (_patientInfo.Guid, LockLevel.Write, LockType.Write),
				});

				try
				{
					// Each viewset root yields one preview; a root without any preview path in its
					// tree passes a null path to the image repository.
					var previewImages = mediaBaseModelRoots.Select(GetPreviewImage).Cast<BitmapSource>().ToList();
					_mediaSelectionStep.Initialize(_patientInfo, previewImages);

					// When the selected medium is the only medium of the associated viewset,
					// the radio button should be disabled, since this case requires no further action handling
					// on the user's part.
					_mediaSelectionStep.IsSingleImageSelected = !IsViewSet;

					Step = _mediaSelectionStep;
					IsCancelVisible = true;
					NextStepLabel = Resources.Manager.Instance.GetString("NextStepLabelConfirm");
					Header = IsViewSet
						? Resources.Manager.Instance.GetString("MoveTemplateSelectionHeader")
						: Resources.Manager.Instance.GetString("MoveMediaSelectionHeader");
				}
				catch
				{
					// Release lock if something failed here to allow final result to finish lock.
					_lockContainer?.Dispose();
					_lockContainer = null;
					throw;
				}
			}
			catch (LockException ex)
			{
				// Other station is busy until move has been performed, so inform user to retry later.
				_logger.Warn($"Could not write lock current patient '{_patientRegistrationManager.RegisteredPatient}' or selected target patient '{_patientInfo}' involved in move media operation.", ex);

				// Display result page on the same page again.
				var message = LockerDefinitions.CreateLockFailedMessage(
					ex.LockerValidationState,
					ex.BlockingLockInfos);

				_uiInteractionService.ShowUserMessage(Resources.Manager.Instance.GetString("MoveMediaFailureHeader"), message, OptionsIcon.Error);
			}
		}

		private BitmapImage GetPreviewImage(IMediaBaseModelRoot mediaBaseModel)
		{
			// get the first available preview path
			var mediaBase = ((IMediaBaseModelInternal)mediaBaseModel).MediaBase;
			string previewFilePath;
			if (mediaBase.PreviewFilePath.IsNotNullOrEmpty())
			{
				previewFilePath = mediaBase.PreviewFilePath;
			}
			else
			{
				// If the root has no preview, the first non-empty preview path in the root or its
				// children is used, in tree enumeration order.
				previewFilePath = mediaBaseModel.GetSelfAndAllChildrenModels().OfType<IMediaBaseModelInternal>().Select(medium => medium.MediaBase.PreviewFilePath).FirstOrDefault(filePath => filePath.IsNotNullOrEmpty());
			}

			// load preview image
			return _imageRepository.GetPreviewImage(previewFilePath, false);
		}

		private void OnPatientConfirmed(object sender, PatientConfirmedEventArgs eventArgs)
		{
			_patientInfo = eventArgs.Patient;

			// Trigger move if allowed
			if (CanExecuteNextStep(null))
			{
				OnExecuteNextStep(null);
			}
		}

		private void OnSelectedPatientChanged(object sender, SelectedPatientChangedEventArgs eventArgs)
		{
			_patientInfo = eventArgs.NewSelection;
			// The selection alone does not advance the wizard; it only re-evaluates whether the
			// next button may be enabled.
			NextStepCommand.RaiseCanExecuteChangedEvent();
		}

		private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
