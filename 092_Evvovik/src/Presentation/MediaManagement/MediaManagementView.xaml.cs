/*
 * Code-behind for a WPF media management view. It uses the given view model as its DataContext.
 * When the timeline starts switching view mode, it fades out the controls tied to the current mode
 * and the headline. When the switch finishes, it fades in and shows the controls for the new mode,
 * updates the view model and resets the media selection. Summary events from the timeline go to
 * either the media or the session summary display, and drop and rename events are passed on to
 * other controls and view models.
 */
namespace Evvovik.Presentation.MediaManagement
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
    using VelnoLin.Fundamentals.UI.Controls.Odontogram;
    using Evvovik.MediaManagement.Automation;
    using Evvovik.Sidexis.Presentation.Common.Events;
    using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

    /// <summary>
    ///     Interaction logic for MediaManagementView.xaml
    /// </summary>
    public sealed partial class MediaManagementView : IComponentConnector
    {
        private readonly object _lock;
        /// <summary>
        /// Each element has a fade-out and fade-in pair that is created once and reused on every
        /// mode switch. Only the three fade-out animations get Completed handlers, which change
        /// Visibility after the fade ends.
        /// </summary>
        private DoubleAnimation _odontogramOpacityAnimationOut;
        private DoubleAnimation _odontogramOpacityAnimationIn;
        private DoubleAnimation _headlineOpacityAnimationOut;
        private DoubleAnimation _headlineOpacityAnimationIn;
        private DoubleAnimation _mediaFilterOpacityAnimationOut;
        private DoubleAnimation _mediaFilterOpacityAnimationIn;
        private DoubleAnimation _sessionFilterOpacityAnimationOut;
        private DoubleAnimation _sessionFilterOpacityAnimationIn;
        private MediaManagementViewModel _viewModel;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MediaManagementView" /> class.
        /// </summary>
        public MediaManagementView( MediaManagementViewModel viewModel )
        {
            this._lock = new object();
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
            // The handler uses Timeline and Odontogram, which exist only after InitializeComponent
            // has run, so the view model must not raise ResetSelectionRequired during
            // construction.
            this.ViewModel.ResetSelectionRequired += this.ViewModelOnOnResetSelectionRequired;
            this.InitializeComponent();

            // The animations must be created before the Completed subscriptions below, or those
            // lines would throw a NullReferenceException.
            this.CreateOdontogramAnimation();
            this.CreateHeadlineAnimation();
            this.CreateMediaFilterAnimation();
            this.CreateSessionFilterAnimation();

            this._odontogramOpacityAnimationOut.Completed += this.OnOdontogramOpacityAnimationCompleted;
            this._mediaFilterOpacityAnimationOut.Completed += this.OnMediaFilterOpacityAnimationCompleted;
            this._sessionFilterOpacityAnimationOut.Completed += this.OnSessionFilterOpacityAnimationOutCompleted;

            // Timeline is a named element from the XAML, so these subscriptions depend on
            // InitializeComponent having run first.
            this.Timeline.ViewModeChangedAction += this.OnTimelineViewModeChangedAction;
            this.Timeline.StartChangingViewModeAction += this.OnTimelineStartChangeViewModeAction;
            this.IsVisibleChanged += this.OnIsVisibleChanged;
        }

        /// <summary>
        ///     Create an automation peer for the MediaManagementView
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MediaManagementAutomationPeer( this );
        }

        /// <summary>
        ///     The <see cref="MediaManagementViewModel" />
        /// </summary>
        public MediaManagementViewModel ViewModel
        {
            get => this._viewModel;

            private set => this._viewModel = value;
        }

        public string PreferredCategory()
        {
            return "UiWorkspaceSelect_Patient";
        }

        private void CreateOdontogramAnimation()
        {
            // From is set explicitly, so restarting a fade jumps to full or zero opacity rather
            // than going on from the current value. Fade-ins last 500 ms with an ease-out curve
            // and fade-outs last 350 ms with an ease-in curve; the other three Create methods use
            // the same settings.
            this._odontogramOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };

            this._odontogramOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };
        }

        private void CreateHeadlineAnimation()
        {
            this._headlineOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };

            this._headlineOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };
        }

        private void CreateMediaFilterAnimation()
        {
            this._mediaFilterOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };

            this._mediaFilterOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };
        }

        private void CreateSessionFilterAnimation()
        {
            this._sessionFilterOpacityAnimationOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn }
            };

            this._sessionFilterOpacityAnimationIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut }
            };
        }

        private void OnSessionFilterOpacityAnimationOutCompleted( object sender, EventArgs eventArgs )
        {
            // Runs when the session filter fade-out ends and takes the filter out of layout.
            // OnTimelineViewModeChangedAction makes it Visible again when session view is entered.
            this.TimeLineSessionFilter.Visibility = Visibility.Collapsed;
        }

        private void OnIsVisibleChanged( object sender, DependencyPropertyChangedEventArgs eventArgs )
        {
            // NewValue arrives as a boxed object, so anything other than a bool is ignored before
            // the casts below.
            if (!(eventArgs.NewValue is bool))
                return;

            var viewModel = this.ViewModel;

            if ((bool)eventArgs.NewValue)
            {
                // Becoming visible removes a hardware rendering token and becoming hidden adds
                // one, so the calls stay paired as long as IsVisible alternates. Showing the view
                // also clears the timeline and classification filter selections.
                RenderModeSwitcher.RemoveEnableHardwareRenderingToken();
                this.Timeline.ClearSelectedItems();
                this.multicmbClassificationFilter.ClearSelectedItems();
            }
            else
            {
                RenderModeSwitcher.AddEnableHardwareRenderingToken();
            }

            if (viewModel != null)
            {
                // The view model's IsVisible follows the view's own, set after the token and
                // selection work above.
                viewModel.IsVisible = (bool)eventArgs.NewValue;
            }
        }

        private void ViewModelOnOnResetSelectionRequired( object sender, EventArgs eventArgs )
        {
            this.Timeline.ClearSelectedItems();
            this.Odontogram.ClearSelection();
        }

        private void HandleOnDrop( object sender, DragEventArgs eventArgs )
        {
            // Drops on the view are handed on, with their event args, to the workstation control.
            this.WorkstationControl.HandleDrop( eventArgs );
        }

        private void OnTimelineStartChangeViewModeAction()
        {
            var timeLineViewMode = this.Timeline.ViewMode;
            // At the start of a mode change the timeline still reports the mode being left. Media
            // view fades out the odontogram group and media filter, and session view fades out the
            // session filter.
            if (timeLineViewMode.Equals( TimelineScene.TimelineViewMode.MEDIA_VIEW ))
            {
                this.OdontogramGroup.BeginAnimation( OpacityProperty, this._odontogramOpacityAnimationOut );
                this.vwbxMediaFilter.BeginAnimation( OpacityProperty, this._mediaFilterOpacityAnimationOut );
            }

            // ViewMode is read again and checked on its own, not as an else branch.
            timeLineViewMode = this.Timeline.ViewMode;
            if (timeLineViewMode.Equals( TimelineScene.TimelineViewMode.SESSION_VIEW ))
            {
                this.TimeLineSessionFilter.BeginAnimation( OpacityProperty, this._sessionFilterOpacityAnimationOut );
            }

            // The headline fades out on every mode change, whatever the mode.
            this.txtblkHeadline.BeginAnimation( OpacityProperty, this._headlineOpacityAnimationOut );
        }

        private void OnTimelineViewModeChangedAction()
        {
            // The headline fades back in on every completed change, matching the fade-out started
            // in OnTimelineStartChangeViewModeAction.
            this.txtblkHeadline.BeginAnimation( OpacityProperty, this._headlineOpacityAnimationIn );

            var viewModel = this.ViewModel;
            var timeLineViewMode = this.Timeline.ViewMode;
            if (timeLineViewMode.Equals( TimelineScene.TimelineViewMode.MEDIA_VIEW ))
            {
                this.OdontogramGroup.BeginAnimation( OpacityProperty, this._odontogramOpacityAnimationIn );
                this.vwbxMediaFilter.BeginAnimation( OpacityProperty, this._mediaFilterOpacityAnimationIn );
                // Visibility is set in the same step as the fade-in, which starts from opacity 0,
                // so the elements appear through the fade.
                this.OdontogramGroup.Visibility = Visibility.Visible;
                this.vwbxMediaFilter.Visibility = Visibility.Visible;
                // Hidden, unlike Collapsed, keeps the session filter's layout space while media
                // view is shown.
                this.TimeLineSessionFilter.Visibility = Visibility.Hidden;

                if (viewModel != null)
                {
                    viewModel.ShowPatientSessions = false;
                }
            }
            else
            {
                timeLineViewMode = this.Timeline.ViewMode;
                if (timeLineViewMode.Equals( TimelineScene.TimelineViewMode.SESSION_VIEW ))
                {
                    this.TimeLineSessionFilter.BeginAnimation( OpacityProperty, this._sessionFilterOpacityAnimationIn );
                    this.TimeLineSessionFilter.Visibility = Visibility.Visible;
                    // In session view the media filter and odontogram group are collapsed and give
                    // up their layout space.
                    this.vwbxMediaFilter.Visibility = Visibility.Collapsed;
                    this.OdontogramGroup.Visibility = Visibility.Collapsed;

                    if (viewModel != null)
                    {
                        viewModel.ShowPatientSessions = true;
                    }
                }
            }

            if (viewModel != null)
            {
                // The media selection is reset after every completed change, including when the
                // mode is neither media nor session view.
                viewModel.ResetMediaSelection();
            }
        }

        private void OnOdontogramOpacityAnimationCompleted( object sender, EventArgs eventArgs )
        {
            // Runs when the odontogram fade-out ends and hides the media filter. Both fades last
            // 350 ms and start together, so the filter is hidden by whichever handler runs first.
            this.vwbxMediaFilter.Visibility = Visibility.Hidden;
        }

        private void OnMediaFilterOpacityAnimationCompleted( object sender, EventArgs eventArgs )
        {
            this.vwbxMediaFilter.Visibility = Visibility.Hidden;
        }

        private void Timeline_OnSummaryChanged( object sender, RoutedEventArgs routedEventArgs )
        {
            // The cast is done before the sender check, but both guards return early. Routed
            // events raised by any source other than Timeline, or carrying other argument types,
            // are ignored.
            var summaryRoutedEvent = routedEventArgs as ShowMediaSummaryRoutedEventArgs;
            if (!Equals( sender, this.Timeline )) return;
            if (summaryRoutedEvent == null) return;

            // isMediaSummary stays false when DisplayInfo is null or is a session summary. For
            // example, a Show event with null DisplayInfo calls SessionSummaryDisplayView.Show
            // without changing its DisplayInfo.
            var isMediaSummary = false;
            if (summaryRoutedEvent.DisplayInfo != null)
            {
                // A DisplayInfo of any other type updates neither display, but Show or Fix is
                // still sent to the session display.
                var mediaSummary = summaryRoutedEvent.DisplayInfo as IMediaSummaryContainer;
                var sessionSummary = summaryRoutedEvent.DisplayInfo as MediaSessionSummary;
                if (mediaSummary != null)
                {
                    isMediaSummary = true;
                    this.MediaSummaryDisplayView.DisplayInfo = mediaSummary;
                }
                else if (sessionSummary != null)
                {
                    this.SessionSummaryDisplayView.DisplayInfo = sessionSummary;
                }
            }

            switch (summaryRoutedEvent.SummaryAction)
            {
                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Show:
                    if (isMediaSummary)
                    {
                        this.MediaSummaryDisplayView.Show();
                    }
                    else
                    {
                        this.SessionSummaryDisplayView.Show();
                    }

                    break;

                // Hide and Release go to both displays, because the event does not say which one
                // is open.
                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Hide:
                    this.MediaSummaryDisplayView.Hide();
                    this.SessionSummaryDisplayView.Hide();
                    break;

                case ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix:
                    if (isMediaSummary)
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

                // Any action value outside the four handled cases throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SessionSummary_OnRenameSession( object sender, RenameSessionEventArgs eventArgs )
        {
            var viewModel = this.ViewModel;
            if (viewModel == null) return;

            // The session is identified by the event's Guid and renamed to its Title. Nothing
            // happens when the view has no view model.
            viewModel.TimelineViewModel.TimelineSessionViewModel.RenameSession(
                eventArgs.Guid, eventArgs.Title );
        }
    }
}
