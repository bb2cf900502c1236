/*
 * Shows one patient's card: each field is a ValueBox holding a Task, so the view binds to values
 * that arrive asynchronously and to a Show flag that can hide them. AssignPatient is called by the
 * constructor with null and again by OnDataInvalidatedAsync. It stores the patient under _locker,
 * starts a details refresh, and starts delayed fetches of the image, related media and last media
 * session. Each of these goes through Utilities.ExecuteProtectedAsync with the logger.
 * ApplyHipaaConfiguration sets the Show flags from a HIPAA configuration and refetches the image
 * when the image becomes visible again.
 */
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.PatientManagement.Contracts;
using Evvovik.PatientManagement.Data;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using ValueBoxTask = System.Windows.Media.ImageSource;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable,
        INotifyPropertyChanged
    {
        private readonly AsyncDelayedSingularExecutor _updatePatientImageOperation;
        private readonly AsyncDelayedSingularExecutor _updateLastMediaSessionOperation;
        private readonly AsyncDelayedSingularExecutor _updateRelatedMediaOperation;
        private readonly AsyncSingularExecutor _updatePatientDetailsOperation;

        private readonly OwsWeakEventSubscriptionManager _eventSubscriptions;
        private readonly IPatientManager _patientManager;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly ILogger _logger;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IImageRepository _imageRepository;
        private readonly LastMediaConfigModel _lastMediaConfigModel;
        private readonly Func<MediaSessionViewModel> _mediaSessionViewModelFactory;
        private readonly Func<MediaCollectionItemViewModel> _mediaCollectionItemViewModelFactory;
        /// <summary>
        /// Guards _patient, the disposed check and the Show flags, and both AssignPatient and
        /// ApplyHipaaConfiguration take it. Monitor locks are re-entrant, so
        /// ApplyHipaaConfiguration can call UpdatePatientImage while holding it.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// InitializeAsync is attached to this in the constructor, and OnDataInvalidatedAsync runs
        /// its reload through this same task.
        /// </summary>
        private readonly SynchronizerTask _initializationTask = new SynchronizerTask();
        private bool _isInitialized;
        /// <summary>
        /// Once true, AssignPatient still records the patient but starts no refresh.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Current patient, null until one is assigned; OnDataInvalidatedAsync and
        /// ApplyHipaaConfiguration refresh from it.
        /// </summary>
        private IPatientModel _patient;
        private ObservableCollection<LastMediaConfigurationThreshold> _timespanThresholds;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Construction

        public PatientCardViewModel(IPatientManager patientManager,
            IMediaSessionManager mediaSessionManager,
            IHipaaConfigurationGateway hipaaConfigurationGateway,
            IImageRepository imageRepository,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            LastMediaConfigModel lastMediaConfigModel,
            IOwsEventAggregator eventAggregator,
            ILoggerService loggerService,
            Func<MediaSessionViewModel> mediaSessionViewModelFactory,
            Func<MediaCollectionItemViewModel> mediaCollectionItemViewModelFactory)
        {
            _updatePatientImageOperation = new AsyncDelayedSingularExecutor();
            _updateLastMediaSessionOperation = new AsyncDelayedSingularExecutor();
            _updateRelatedMediaOperation = new AsyncDelayedSingularExecutor();
            _updatePatientDetailsOperation = new AsyncSingularExecutor();

            _patientManager = patientManager;
            _mediaSessionManager = mediaSessionManager;
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _imageRepository = imageRepository;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _lastMediaConfigModel = lastMediaConfigModel;
            // The logger is obtained for the concrete runtime type, and every protected call below
            // reports to it.
            _logger = loggerService.GetLogger(GetType());

            _mediaSessionViewModelFactory = mediaSessionViewModelFactory;
            _mediaCollectionItemViewModelFactory = mediaCollectionItemViewModelFactory;
            // Subscriptions go through a weak manager bound to this instance.
            _eventSubscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);

            MediaFilter.ShowDeletedDataChanged += OnShowDeletedDataChanged;

            // Attaches initialization before the AssignPatient(null) call below.
            _initializationTask.RunAttached(InitializeAsync);

            // Assigning null at construction gives the image, media and session boxes a task to
            // observe before any real patient is set.
            AssignPatient(null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this control is initialized.
        /// </summary>
        public bool IsInitialized
        {
            get => _isInitialized;
            private set
            {
                // Setting the same value raises no PropertyChanged event.
                if (_isInitialized == value) return;
                _isInitialized = value;
                RaisePropertyChanged(nameof(IsInitialized));
            }
        }

        /// <summary>
        /// Last name of the <see cref="PatientModel"/>.
        /// </summary>
        public ValueBox<Task<string>> LastName { get; } = new ValueBox<Task<string>>();

        /// <summary>
        /// First name of the <see cref="PatientModel"/>.
        /// </summary>
        public ValueBox<Task<string>> FirstName { get; } = new ValueBox<Task<string>>();

        /// <summary>
        /// Number of the health card of the <see cref="PatientModel"/>.
        /// </summary>
        public ValueBox<Task<string>> CardID { get; } = new ValueBox<Task<string>>();

        /// <summary>
        /// Birth date of the <see cref="PatientModel"/>.
        /// </summary>
        public ValueBox<Task<string>> BirthDate { get; } = new ValueBox<Task<string>>();

        /// <summary>
        /// Birth place of the <see cref="PatientModel"/>.
        /// </summary>
        public ValueBox<Task<string>> BirthPlace { get; } = new ValueBox<Task<string>>();

        /// <summary>
        /// ApplyHipaaConfiguration never sets this box's Show flag, so it keeps whatever value it
        /// starts with.
        /// </summary>
        public ValueBox<Task<string>> InsuranceNumber { get; } = new ValueBox<Task<string>>();

        /// <summary>
        /// The name and ID of the attending doctor or null.
        /// </summary>
        public ValueBox<Task<IUserModel>> AttendingDoctor { get; } = new ValueBox<Task<IUserModel>>();

        /// <summary>
        /// The day the <see cref="PatientModel"/> was created in the data base.
        /// </summary>
        public ValueBox<Task<string>> EntryDate { get; } = new ValueBox<Task<string>>();

        public ValueBox<Task<string>> LatestMediaDate { get; } = new ValueBox<Task<string>>();

        public ValueBox<Task<Sex>> Gender { get; } = new ValueBox<Task<Sex>>();

        /// <summary>
        /// The image of the patient associated with this <see cref="IPatientModel"/> if any.
        /// </summary>
        public ValueBox<Task<ValueBoxTask>> PatientImage { get; } = new ValueBox<Task<ValueBoxTask>>();

        /// <summary>
        /// A new task replaces this on every refresh, and UpdateRelatedMedia passes the previous
        /// task to TryDispose.
        /// </summary>
        public ValueBox<Task<MediaCollectionData>> RelatedMedia { get; } = new ValueBox<Task<MediaCollectionData>>();

        public ValueBox<Task<MediaSessionViewModel>> LastMediaSession { get; } = new ValueBox<Task<MediaSessionViewModel>>();

        #endregion

        #region Methods

        /// <summary>
        /// Because this is async void, an exception from the awaited run is not returned to any
        /// caller. It re-applies the current patient so every box is refetched.
        /// </summary>
        private async void OnDataInvalidatedAsync()
        {
            await _initializationTask.RunAsync(() => AssignPatient(_patient));
        }

        private void AssignPatient(IPatientModel patient)
        {
            // Monitor.Enter sets lockTaken only when the lock is really acquired, so the finally
            // block releases only a lock this call holds.
            bool lockTaken = false;

            try
            {
                Monitor.Enter(_locker, ref lockTaken);

                // The patient is stored before the disposed check, so a disposed card still
                // records the last assignment but starts no work.
                _patient = patient;

                if (_isDisposed) return;

                // Details start without delay, while the image, related media and last session
                // each get a delay of 250 passed into their fetch methods.
                UpdatePatientDetails(patient);
                UpdatePatientImage(patient, 250);
                UpdateRelatedMedia(patient, 250);
                // The session image is not force-fetched on an ordinary assignment.
                UpdateLastMediaSession(patient, 250, false);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_locker);
            }
        }

        private void UpdateLastMediaSession(IPatientModel patient, int delay = 0, bool forceSessionImageFetch = false)
        {
            // The protected wrapper receives the fetch, the logger, the method name for logging
            // and null as the default result.
            LastMediaSession.Value = Utilities.ExecuteProtectedAsync(
                () => GetMediaSessionViewModelForLastSessionAsync(patient, delay, forceSessionImageFetch),
                _logger,
                nameof(GetMediaSessionViewModelForLastSessionAsync),
                (MediaSessionViewModel)null);
        }

        private void UpdateRelatedMedia(IPatientModel patient, int delay = 0)
        {
            // The old task is captured before the box is overwritten, so the box never exposes the
            // task being disposed.
            var relatedMedia = RelatedMedia.Value;
            RelatedMedia.Value = Utilities.ExecuteProtectedAsync(
                () => GetRelatedMediaAsync(patient, delay),
                _logger,
                nameof(GetRelatedMediaAsync),
                (MediaCollectionData)null);

            // The previous related-media task is handed to TryDispose only after the new one is in
            // place.
            TryDispose<MediaCollectionData>(relatedMedia);
        }

        private void UpdatePatientImage(IPatientModel patient, int delay = 0)
        {
            // While the image is hidden no fetch starts, and the box gets an already completed
            // task holding null; otherwise the default passed to the wrapper is a null
            // ImageSource.
            PatientImage.Value = !PatientImage.Show
                ? Task.FromResult<ImageSource>(null)
                : Utilities.ExecuteProtectedAsync(() => GetPatientImageAsync(patient, delay), _logger, nameof(GetPatientImageAsync), default(ValueBoxTask));
        }

        private void UpdatePatientDetails(IPatientModel patient)
        {
            // The returned task is not stored, so details are refreshed fire-and-forget.
            Utilities.ExecuteProtectedAsync(() => UpdatePatientDetailsAsync(patient), _logger, nameof(UpdatePatientDetailsAsync));
        }

        private void ApplyHipaaConfiguration(HipaaConfiguration configuration)
        {
            lock (_locker)
            {
                // The image visibility from before this change is remembered, so the code below
                // can detect a hidden-to-shown switch.
                var hasImageSource = PatientImage.Show;

                // Each field's visibility comes from GetVisibility, which receives its own flag
                // and the whole configuration.
                if (configuration != null)
                {
                    LastName.Show = GetVisibility(configuration.ShowLastName, configuration);
                    FirstName.Show = GetVisibility(configuration.ShowFirstName, configuration);
                    CardID.Show = GetVisibility(configuration.ShowCardId, configuration);
                    BirthDate.Show = GetVisibility(configuration.ShowBirthDate, configuration);
                    BirthPlace.Show = GetVisibility(configuration.ShowBirthPlace, configuration);
                    PatientImage.Show = GetVisibility(configuration.ShowImage, configuration);
                }
                else
                {
                    // With no configuration, every field governed here is shown.
                    LastName.Show = true;
                    FirstName.Show = true;
                    CardID.Show = true;
                    BirthDate.Show = true;
                    BirthPlace.Show = true;
                    PatientImage.Show = true;
                }

                // The image is refetched without delay only on a switch from hidden to shown. For
                // example, Show goes from false to true and a fetch starts, while true to true or
                // true to false starts none.
                if (PatientImage.Show && hasImageSource != PatientImage.Show) UpdatePatientImage(_patient);
            }
        }

        #endregion
    }
}
