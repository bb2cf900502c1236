using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Events;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Interaktionslogik für TimelineScene.xaml
    /// </summary>
    public partial class TimelineScene : UserControl, INotifyPropertyChanged, IComponentConnector
    {
        #region Activation/Hover/Click/Summary

        private void ActivateItem(ITimelineItemViewModelBase item)
        {
            if (_viewModel != null)
            {
                _viewModel.TimelineCursor = null;
            }
            if (item is TimelineSessionItemViewModel)
            {
                _viewModel.TimelineSessionViewModel.RestoreSession((item as TimelineSessionItemViewModel).MediaSessionSummary);
                return; // no further action
            }

            TimelineMediaItemViewModel mediaItem = item as TimelineMediaItemViewModel;
            if (mediaItem == null)
            {
                return;
            }

            if (mediaItem.MediaSummaryContainer == null)
            {
                return;
            }

            ItemActivated?.Invoke(this, new OwsValueEventArgs<IMediaSummaryContainer>(mediaItem.MediaSummaryContainer));
        }

        private void OnUpdateFixedSessionSummaryEvent(object sender, OwsValueEventArgs<MediaSessionSummary> e)
        {
            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix, e.Value));
        }

        private void OnReleaseSessionSummaryEvent()
        {
            ReleaseMediaSummary();
            HideMediaSummary();
        }
        private void ShowMediaSummary(object sender, ImageItemHoverEventArgs e)
        {
            var ownerItem = e.TimelineItemViewModel as TimelineSessionItemViewModel;

            if (ownerItem == null)
            {
                RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Show, ((TimelineMediaItemViewModel)e.TimelineItemViewModel).MediaSummaryContainer));
                return;
            }

            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Show, ownerItem.MediaSessionSummary));
        }

        private void HideMediaSummary()
        {
            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Hide, null));
        }

        private void FixMediaSummary(object sender, VelnoLin.Tools.EventArguments.OwsItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            if (e.Item is TimelineSessionItemViewModel timelineSessionItemViewModel)
            {
                RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix, timelineSessionItemViewModel.MediaSessionSummary));
                return;
            }

            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Fix, ((TimelineMediaItemViewModel)e.Item).MediaSummaryContainer));
        }

        private void ReleaseMediaSummary()
        {
            RaiseEvent(new ShowMediaSummaryRoutedEventArgs(SummaryChangedEvent, ShowMediaSummaryRoutedEventArgs.MediaSummaryAction.Release, null));
        }

        #endregion

        #region Methods and Operators

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Evvovik.Sidexis.Presentation.Common;component/mediatimeline/timelineview/timelinescene.xaml", System.UriKind.Relative);

            Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {

            switch (connectionId)
            {
                case 1:
                    this.root = ((TimelineScene)(target));
                    this.root.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
                    this.root.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.RootMouseDown);
                    return;
                case 2:
                    this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
                    return;
                case 3:
                    this.Viewport = ((System.Windows.Controls.Viewport3D)(target));
                    return;
                case 4:
                    this.Camera = ((System.Windows.Media.Media3D.PerspectiveCamera)(target));
                    return;
                case 5:
                    this.Light = ((System.Windows.Media.Media3D.ModelVisual3D)(target));
                    return;
                case 6:
                    this.CarpetRotationNode = ((System.Windows.Media.Media3D.AxisAngleRotation3D)(target));
                    return;
                case 7:
                    this.CarpetTranslateNode = ((System.Windows.Media.Media3D.TranslateTransform3D)(target));
                    return;
                case 8:
                    this.Carpet = ((System.Windows.Media.Media3D.ModelVisual3D)(target));
                    return;
                case 9:
                    this.CarpetGeometry = ((System.Windows.Media.Media3D.MeshGeometry3D)(target));
                    return;
                case 10:
                    this.CarpetGradientStopBegin = ((System.Windows.Media.GradientStop)(target));
                    return;
                case 11:
                    this.CarpetGradientStopEnd = ((System.Windows.Media.GradientStop)(target));
                    return;
                case 12:
                    this.CoverflowsMediaContainer = ((TimelineContainer)(target));
                    return;
                case 13:
                    this.CoverflowsSessionContainer = ((TimelineContainer)(target));
                    return;
            }
            this._contentLoaded = true;
        }

        private void NavigateVerticalAction(int direction)
        {
            NavigateVertical(direction, KeyModifiers.None);
        }

        private void NavigateHorizontalAction(int direction)
        {
            NavigateHorizontal(direction, KeyModifiers.None);
        }

        private void NavigateVerticalWithCtrlAction(int direction)
        {
            NavigateVertical(direction, KeyModifiers.Ctrl);
        }

        private void NavigateHorizontalWithCtrlAction(int direction)
        {
            NavigateHorizontal(direction, KeyModifiers.Ctrl);
        }

        private void NavigateVerticalWithShiftAction(int direction)
        {
            NavigateVertical(direction, KeyModifiers.Shift);
        }

        private void NavigateHorizontalWithShiftAction(int direction)
        {
            NavigateHorizontal(direction, KeyModifiers.Shift);
        }

        private void SelectActivatedItemAction(object parameter)
        {
            SelectActivatedItem(KeyModifiers.None);
        }

        private void SelectActivatedItemWithCtrlAction(object parameter)
        {
            SelectActivatedItem(KeyModifiers.Ctrl);
        }

        private void SelectActivatedItemWithShiftAction(object parameter)
        {
            SelectActivatedItem(KeyModifiers.Shift);
        }

        private void DeleteCurrentCoverflowOrItemAction(object parameter)
        {
            DeleteItem();
        }

        private bool IsCurrentCoverflowControl(CoverflowControl coverflowControl)
        {
            return coverflowControl.Coverflow == _currentCoverflowsContainer.CurrentCoverflow;
        }

        private bool ViewModelSubscribsMouseEventsFilter(Visual3D visual3D)
        {
            if (_constantViewportItems.Contains(visual3D))
            {
                return false;
            }

            if (visual3D.Equals(Carpet) || visual3D.Equals(_currentCoverflowsContainer))
            {
                return false;
            }

            return !visual3D.Equals(Light);
        }

        #endregion
    }
}
