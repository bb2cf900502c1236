/*
 * Code-behind for the media management screen. It switches the timeline between a media view and a
 * session view by fading panels. The constructor builds paired opacity animations.
 * GetReadyForUsage wires the handlers once. The timeline's start-change action fades the current
 * mode's panels out, and the Completed handlers then hide them. The view-mode-changed action fades
 * in and shows the panels for the new mode and updates the view model. Visibility changes refresh
 * the model, clear selections and toggle a hardware rendering token. Summary routed events from
 * the timeline go to either the media or the session summary display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.Events;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Interaction logic for MediaManagementView.xaml
    /// </summary>
	public sealed partial class MediaManagementView : ITwoPhaseInitializable, IMediaManagementView, IPreferredSettings
	{
	    /// <summary>
	    /// Guards _isReadyForUsage, which GetReadyForUsage writes and IsReadyForUsage reads.
	    /// </summary>
	    private readonly object _lock = new object();

	    /// <summary>
	    /// Set to true only by GetReadyForUsage; nothing shown sets it back to false.
	    /// </summary>
	    private bool _isReadyForUsage;
	    /// <summary>
	    /// Each panel has an Out and an In animation. Every Out fades opacity from 1 to 0 in 350 ms
	    /// with a CircleEase EaseIn, and every In fades from 0 to 1 in 500 ms with EaseOut. The
	    /// same instances are reused for every mode switch.
	    /// </summary>
	    private DoubleAnimation _odontogramOpacityAnimationOut;
	    private DoubleAnimation _odontogramOpacityAnimationIn;
	    private DoubleAnimation _headlineOpacityAnimationOut;
	    private DoubleAnimation _headlineOpacityAnimationIn;
	    private DoubleAnimation _mediaFilterOpacityAnimationOut;
	    private DoubleAnimation _mediaFilterOpacityAnimationIn;
	    private DoubleAnimation _sessionFilterOpacityAnimationOut;
	    private DoubleAnimation _sessionFilterOpacityAnimationIn;

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaManagementView"/> class.
		/// </summary>
		public MediaManagementView()
		{
			this.InitializeComponent();

            // The animations are built in the constructor because GetReadyForUsage attaches
            // Completed handlers to three of them.
            this.CreateOdontogramAnimation();
	        this.CreateHeadlineAnimation();
	        this.CreateMediaFilterAnimation();
	        this.CreateSessionFilterAnimation();
		}

        #region ITwoPhaseInitializable Members

        public bool IsReadyForUsage
        {
            get
            {
                lock (this._lock)
                {
                    return this._isReadyForUsage;
                }
            }
        }

        #endregion

        #region IView<IMediaManagementViewModel> Members

        /// <summary>
        /// Called by the <see cref="IViewModel"/> before the view instance goes in live mode.
        /// Note that the view could be used multiple times.
        /// </summary>
        /// <param name="context">The context.</param>
        public object GetReadyForUsage(object context)
        {
            // The check and the set happen together under the lock, so only the first caller goes
            // on to attach handlers. Later calls return null at once and avoid duplicate
            // subscriptions that would fire each handler more than once.
            lock (this._lock)
            {
                if (this._isReadyForUsage)
                {
                    return null;
                }

                this._isReadyForUsage = true;
            }

            // These handlers hide each panel once its fade-out ends. The headline's Out animation
            // gets no handler, so the headline keeps its visibility at opacity 0 until its In
            // animation runs.
            this._odontogramOpacityAnimationOut.Completed += OnOdontogramOpacityAnimationCompleted;
            this._mediaFilterOpacityAnimationOut.Completed += OnMediaFilterOpacityAnimationCompleted;
            this._sessionFilterOpacityAnimationOut.Completed += OnSessionFilterOpacityAnimationOutCompleted;

            // The start action fades the current panels out, and the changed action fades the new
            // mode's panels in.
            this.Timeline.ViewModeChangedAction += OnTimelineViewModeChangedAction;
            this.Timeline.StartChangingViewModeAction += OnTimelineStartChangeViewModeAction;
            // An item activated in the timeline (double click, Enter) is displayed.
            this.Timeline.ItemActivated += (sender, args) => (this.ViewModel as MediaManagementViewModel)?.MediaRegister(sender, args);

            this.IsVisibleChanged += OnIsVisibleChanged;

            return null;
        }

        public string PreferredCategory()
        {
            return "UiWorkspaceSelect_Patient";
        }

        public IMediaManagementViewModel ViewModel
        {
            get { return this.DataContext as IMediaManagementViewModel; }
            // Assigning the view model that is already set returns at once, so its handler is not
            // removed and added again. Otherwise the old view model's ResetSelectionRequired
            // handler is removed, DataContext is replaced, and the new one is subscribed.
            // Assigning null clears DataContext and leaves no subscription behind.
            set
            {
                IMediaManagementViewModel viewModel = this.DataContext as IMediaManagementViewModel;
                if (viewModel != null && viewModel == value)
                {
                    return;
                }

                if (viewModel != null)
                {
                    viewModel.ResetSelectionRequired -= this.ViewModelOnOnResetSelectionRequired;
                }

                this.DataContext = value;

                if (value != null)
                {
                    value.ResetSelectionRequired += this.ViewModelOnOnResetSelectionRequired;
                }
            }
        }

        /// <summary>
        /// With EaseIn the fade-out starts slowly and speeds up. With EaseOut the fade-in starts
        /// fast and settles. The fade-out (350 ms) is shorter than the fade-in (500 ms).
        /// </summary>
        private void CreateOdontogramAnimation()
	    {
            _odontogramOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };

            _odontogramOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };
	    }

        /// <summary>
        /// Same durations and easing as the odontogram pair; it applies to the headline text.
        /// </summary>
        private void CreateHeadlineAnimation()
        {
            _headlineOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };

            _headlineOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };
        }

        /// <summary>
        /// Same durations and easing as the odontogram pair; it applies to the media filter box.
        /// </summary>
        private void CreateMediaFilterAnimation()
        {
            _mediaFilterOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };

            _mediaFilterOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };
        }

        /// <summary>
        /// Same durations and easing as the odontogram pair; it applies to the session filter.
        /// </summary>
        private void CreateSessionFilterAnimation()
        {
            _sessionFilterOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };

            _sessionFilterOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };
        }

        /// <summary>
        /// The session filter is Collapsed and gives up its layout space. The odontogram and the
        /// media filter only become Hidden and keep theirs.
        /// </summary>
        private void OnSessionFilterOpacityAnimationOutCompleted(object sender, EventArgs e)
        {
            this.TimeLineSessionFilter.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Called when [is visible changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ignores a change whose new value is not a bool, so the casts below cannot fail.
            if (!(e.NewValue is bool))
            {
                return;
            }

            IMediaManagementViewModel viewModel = this.ViewModel;

            if ((bool)e.NewValue)
            {
                // The model is asked to update its items only when the view becomes visible, and
                // only if both view model and model exist.
                if (viewModel != null && viewModel.Model != null)
                {
                    viewModel.Model.TryUpdateItems();
                }

                // Showing removes a hardware rendering token and hiding adds one, so each
                // show/hide transition makes the matching call.
                RenderModeSwitcher.RemoveEnableHardwareRenderingTocken();

                // Each time the view becomes visible, it starts with no timeline selection and no
                // classification filter selection.
                this.Timeline.ClearSelectedItems();
                this.multicmbClassificationFilter.ClearSelectedItems();
            }
            else
            {
                RenderModeSwitcher.AddEnableHardwareRenderingTocken();
            }

            if (viewModel != null)
            {
                // The view model learns the new visibility in both directions, after the model
                // refresh above.
                viewModel.IsVisible = (bool)e.NewValue;
            }
        }


        #endregion

        /// <summary>
        /// Raised by the view model; it clears both the timeline selection and the odontogram
        /// selection.
        /// </summary>
        private void ViewModelOnOnResetSelectionRequired(object sender, EventArgs eventArgs)
        {
            this.Timeline.ClearSelectedItems();
            this.Odontogram.ClearSelection();
        }

        /// <summary>
        /// The drop is handed unchanged to the workstation control.
        /// </summary>
        private void HandleOnDrop(object sender, DragEventArgs e)
        {
            this.WorkstationControl.HandleDrop(e);
        }

        /// <summary>
        /// Fades out the panels of whatever mode ViewMode reports at this moment. In media view
        /// that is the odontogram and the media filter; in session view it is the session filter.
        /// The headline fades out in every case.
        /// </summary>
        private void OnTimelineStartChangeViewModeAction()
        {
            if (this.Timeline.ViewMode.Equals(TimelineScene.TimelineViewMode.MEDIA_VIEW))
            {
                this.OdontogramGroup.BeginAnimation(OpacityProperty, this._odontogramOpacityAnimationOut);
                this.MediaFilterViewBox.BeginAnimation(OpacityProperty, this._mediaFilterOpacityAnimationOut);
            }

            if (this.Timeline.ViewMode.Equals(TimelineScene.TimelineViewMode.SESSION_VIEW))
            {
                this.TimeLineSessionFilter.BeginAnimation(OpacityProperty, this._sessionFilterOpacityAnimationOut);
            }

            this.HeadlineTextBlock.BeginAnimation(OpacityProperty, this._headlineOpacityAnimationOut);
        }

        private void OnTimelineViewModeChangedAction()
        {
            // The headline fades back in on every mode change, whichever mode results.
            this.HeadlineTextBlock.BeginAnimation(OpacityProperty, this._headlineOpacityAnimationIn);

            var viewModel = this.ViewModel;

	        if (this.Timeline.ViewMode.Equals(TimelineScene.TimelineViewMode.MEDIA_VIEW))
	        {
                this.OdontogramGroup.BeginAnimation(OpacityProperty, this._odontogramOpacityAnimationIn);
	            this.MediaFilterViewBox.BeginAnimation(OpacityProperty, this._mediaFilterOpacityAnimationIn);

                // The media panels are made Visible together with their fade-in, because their
                // fade-out Completed handlers left them Hidden. The session filter is hidden at
                // once, with no fade.
                this.OdontogramGroup.Visibility = Visibility.Visible;
	            this.MediaFilterViewBox.Visibility = Visibility.Visible;
                this.TimeLineSessionFilter.Visibility = Visibility.Hidden;

                if (viewModel != null)
                {
                    viewModel.ShowPatientSessions = false;
                }
	        }
            else if (this.Timeline.ViewMode.Equals(TimelineScene.TimelineViewMode.SESSION_VIEW))
	        {
                this.TimeLineSessionFilter.BeginAnimation(OpacityProperty, this._sessionFilterOpacityAnimationIn);
	            // Set to Visible because its fade-out handler collapsed it.
	            this.TimeLineSessionFilter.Visibility = Visibility.Visible;

                if (viewModel != null)
                {
                    viewModel.ShowPatientSessions = true;
                }
            }

            // The media selection is reset after every mode change, including a mode that matches
            // neither branch.
            if (viewModel != null)
            {
                viewModel.ResetMediaSelection();
            }
        }

        private void OnOdontogramOpacityAnimationCompleted(object sender, EventArgs e)
        {
            this.OdontogramGroup.Visibility = Visibility.Hidden;
        }

        private void OnMediaFilterOpacityAnimationCompleted(object sender, EventArgs e)
        {
            this.MediaFilterViewBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handles only events whose sender is this Timeline. Media summaries are checked first, so
        /// an object that is both kinds counts as media. When DisplayInfo is null or neither type,
        /// mediaSelected stays false and Show or Fix go to the session display. For example, Show
        /// with a MediaSessionSummary sets the session display's info and shows it. Hide and
        /// Release always act on both displays. Any other action throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void Timeline_OnSummaryChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!Equals(sender, this.Timeline))
            {
                return;
            }

            var args = routedEventArgs as ShowMediaSummaryRoutedEventArgs;
            if (null == args)
            {
                return;
            }

            var mediaSelected = false;

            var displayInfo = args.DisplayInfo;
            if (displayInfo != null)
            {
                var mediaInfo = displayInfo as VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer;
                var sessionInfo = displayInfo as MediaSessionSummary;

                if (mediaInfo != null)
                {
                    mediaSelected = true;
                    this.MediaSummaryDisplayView.DisplayInfo = mediaInfo;
                }
                else if (sessionInfo != null)
                {
                    this.SessionSummaryDisplayView.DisplayInfo = sessionInfo;
                }
            }

            switch (args.SummaryAction)
            {
                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Show:
                    if (mediaSelected)
                    {
                        this.MediaSummaryDisplayView.Show();
                    }
                    else
                    {
                        this.SessionSummaryDisplayView.Show();
                    }
                    break;

                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Hide:
                    this.MediaSummaryDisplayView.Hide();
                    this.SessionSummaryDisplayView.Hide();
                    break;

                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix:
                    if (mediaSelected)
                    {
                        this.MediaSummaryDisplayView.Fix();
                    }
                    else
                    {
                        this.SessionSummaryDisplayView.Fix();
                    }
                    break;

                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Release:
                    this.MediaSummaryDisplayView.Release();
                    this.SessionSummaryDisplayView.Release();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Passes the session's Guid and new title to the session view model. It does nothing
        /// unless ViewModel is the concrete MediaManagementViewModel.
        /// </summary>
        private void SessionSummary_OnRenameSession(object sender, RenameSessionEventArgs e)
        {
            (this.ViewModel as MediaManagementViewModel)?.TimelineViewModel
                .TimelineSessionViewModel.RenameSession(e.Guid, e.Title);
        }
	}
}
