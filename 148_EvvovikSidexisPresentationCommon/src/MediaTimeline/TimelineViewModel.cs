using System;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Viewmodel for the media timeline.
    /// </summary>
    public class TimelineViewModel : NotifyPropertyChangedBase, ITimelineViewModel
    {
        #region Fields

        /// <summary>
        /// The timeline media view model.
        /// </summary>
        readonly TimelineMediaViewModel _timelineMediaViewModel;

        /// <summary>
        /// The timeline session view model.
        /// </summary>
        readonly TimelineSessionViewModel _timelineSessionViewModel;

        /// <summary>
        /// The patient registration manager.
        /// </summary>
        readonly IPatientRegistrationManager _patientRegistrationManager;

        /// <summary>
        /// The mediasession manager.
        /// </summary>
        readonly IMediaSessionManager _mediaSessionManager;

        /// <summary>
        /// Value indicating if current should be the sessions.
        /// </summary>
        bool _showsPatientSessions;

        /// <summary>
        /// The currently selected timeline viewmodel.
        /// </summary>
        TimelineViewModelBase _current;

        /// <summary>
        /// The media manager.
        /// </summary>
        IMediaManager _mediaManager;

        /// <summary>
        /// The media management view.
        /// </summary>
        LayoutableView _mediaManagementView;

        /// <summary>
        /// The current timeline cursor.
        /// </summary>
        Cursor _timelineCursor;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineViewModel" /> class.
        /// </summary>
        public TimelineViewModel() { }


        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineViewModel"/> class.
        /// </summary>
        /// <param name="mediaManager">The media manager.</param>
        /// <param name="timelineSessionViewModel">The timeline session view model.</param>
        /// <param name="timelineMediaViewModel">The timeline media view model.</param>
        /// <param name="patientRegistrationManager">The patient registration manager.</param>
        /// <param name="mediaSessionManager">The mediasession manager.</param>
        public TimelineViewModel(
            IMediaManager mediaManager,
            TimelineSessionViewModel timelineSessionViewModel,
            TimelineMediaViewModel timelineMediaViewModel,
            IPatientRegistrationManager patientRegistrationManager,
            IMediaSessionManager mediaSessionManager)
            : this()
        {
            _mediaSessionManager = mediaSessionManager;
            // Media view is the starting state, but _current stays null until
            // SetMediaViewAsCurrent or SetSessionViewAsCurrent is called, so Current returns null
            // before that.
            _showsPatientSessions = false;
            _mediaManager = mediaManager;
            _timelineSessionViewModel = timelineSessionViewModel;
            _timelineMediaViewModel = timelineMediaViewModel;
            _patientRegistrationManager = patientRegistrationManager;
        }

        #endregion

        #region Public Events & Delegates

        /// <summary>
        /// Both events start with an empty handler, so raising them never needs a subscriber to be
        /// attached.
        /// </summary>
        public event Action SwitchPatientSessionViewAction = () => { };

        public event Action RequestMediaManagementViewAction = () => { };

        #endregion

        #region Properties

        public Cursor TimelineCursor
        {
            get => _timelineCursor;

            set
            {
                _timelineCursor = value;
                RaisePropertyChanged(nameof(TimelineCursor));
            }
        }

        /// <inheritdoc />
        public LayoutableView MediaManagementView
        {
            get
            {
                if (_mediaManagementView == null)
                {
                    // Lazy request: a subscriber is expected to assign MediaManagementView from
                    // inside this handler, so the value returned below is already set. With no
                    // subscriber doing that, the getter returns null and raises the event again on
                    // every read.
                    RequestMediaManagementViewAction?.Invoke();
                }

                return _mediaManagementView;
            }

            set
            {
                _mediaManagementView = value;
            }
        }

        /// <inheritdoc />
        public IMediaManager MediaManager => _mediaManager;

        /// <inheritdoc />
        public TimelineMediaViewModel TimelineMediaViewModel => _timelineMediaViewModel;

        /// <inheritdoc />
        public TimelineSessionViewModel TimelineSessionViewModel => _timelineSessionViewModel;

        /// <inheritdoc />
        public TimelineViewModelBase Current => _current;

        /// <inheritdoc />
        public TimelineViewModelBase Other
        {
            get
            {
                // Other is always the timeline that is not shown, so it follows the flag flipped
                // by the SetXxxViewAsCurrent methods.
                if (ShowsPatientSessions)
                {
                    return TimelineMediaViewModel;
                }

                return TimelineSessionViewModel;
            }
        }

        /// <inheritdoc />
        public bool ShowsPatientSessions => _showsPatientSessions;

        ITimelineMediaViewModel ITimelineViewModel.TimelineMediaViewModel => _timelineMediaViewModel;

        ITimelineViewModelBase ITimelineViewModel.Current => Current;

        #endregion

        #region Internal Properties

        internal Action SelectAllAction { get; set; }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public bool CanSwitchToSessionView()
        {
            // With no registered patient the session view is never offered, whatever sessions are
            // loaded.
            if (_patientRegistrationManager.RegisteredPatient == null)
            {
                return false;
            }

            // Only a non-anonymous session makes the view worth offering. OfType skips items of
            // other types, and an empty list gives false.
            return _timelineSessionViewModel.Items.OfType<TimelineSessionItemViewModel>().Any(i => !i.MediaSessionSummary.IsAnonymousSession);
        }

        /// <inheritdoc />
        public void SetMediaViewAsCurrent()
        {
            // The flag and _current are set together, so ShowsPatientSessions, Current and Other
            // always agree.
            _showsPatientSessions = false;
            _current = _timelineMediaViewModel;
        }

        /// <inheritdoc />
        public void SetSessionViewAsCurrent()
        {
            _showsPatientSessions = true;
            _current = _timelineSessionViewModel;
        }

        public void SwitchPatientSessionView()
        {
            // This only raises the request. The subscriber decides whether to switch, and it calls
            // SetMediaViewAsCurrent or SetSessionViewAsCurrent to do so.
            SwitchPatientSessionViewAction?.Invoke();
        }

        public void SelectAll()
        {
            // Nothing happens until SelectAllAction is assigned.
            SelectAllAction?.Invoke();
        }

        #endregion
    }
}
