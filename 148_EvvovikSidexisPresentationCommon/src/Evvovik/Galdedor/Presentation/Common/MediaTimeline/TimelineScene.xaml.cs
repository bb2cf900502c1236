using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Extensions.Progress;
using Evvovik.Sidexis.Common.Resources;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using System.Windows.Threading;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
	/// <summary>
	/// Interaction logic for TimelineScene.xaml
	/// </summary>
	public partial class TimelineScene : UserControl, INotifyPropertyChanged
	{
		#region UI interactivity

		private void SetCarpetGeometry()
		{
			// With no coverflows the carpet ends at the camera border; otherwise it reaches the
			// coordinate of the last coverflow.
			var zOfCarpetEnd = CAMERA_BORDER_CARPET_START_UP;
			if (ViewModel.Current.CoverflowsCount > 0)
			{
				zOfCarpetEnd = GetCoverflowCoordinateForPosition(ViewModel.Current.CoverflowsCount - 1);
			}
			var mesh = CarpetGeometry;
			var points = new Point3DCollection();

			// The four corners span x from -12 to 12 on the floor plane (y = 0), from z = -50 to
			// the carpet end.
			points.Add(new Point3D(12d, 0, -50d));
			points.Add(new Point3D(12d, 0, zOfCarpetEnd));
			points.Add(new Point3D(-12d, 0, zOfCarpetEnd));
			points.Add(new Point3D(-12d, 0, -50d));
			mesh.Positions = points;
		}

		private void OnSelectedItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			// Workstation selection is synchronized only in media view; in session view changes to
			// the selected items are ignored here.
			if(!ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
			{
				return;
			}
			SynchronizeWorkstationItems();
		}
		
		private void SynchronizeWorkstationItems()
		{
			// An empty selection releases and hides the media summary and raises no
			// SelectedItemsChanged.
			if (SelectedItems.Any() == false)
			{
				ReleaseMediaSummary();
				HideMediaSummary();
				return;
			}
			_sync.Synchronize(_viewModel.Current.SelectedItems);
			SelectedItemsChanged?.Invoke(this, new OwsValueEventArgs<IEnumerable<IMediaSummaryContainer>>(SelectedItems));
		}

		private void MarkForScrolling(ICoverflowViewModel coverflow)
		{
			var scrollingPending = _scrollingTargetCoverflow != null;
			_scrollingTargetCoverflow = coverflow;
			if (!scrollingPending)
			{
				// Only the first mark in a burst queues a scroll; later marks just replace the
				// target, so ScrollTo runs once with the most recent coverflow. Invoke at
				// ApplicationIdle blocks until the dispatcher has finished higher-priority work.
				Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(ScrollTo));
			}
		}

		private void ScrollTo()
		{
			OverwriteCurrentCoverflow(_scrollingTargetCoverflow);
			MoveCameraAndSpotlightsToSpecificDate(_scrollingTargetCoverflow.Position, true);
			// Clearing the target re-arms MarkForScrolling; if this line is skipped, no further
			// scroll is ever queued.
			_scrollingTargetCoverflow = null;
		}

#if CLICKED_ELEMENT_ARGS // handlers of another version's click and navigation model (ImageItemInteractionEventArgs.ClickedElement, CoverflowControl.ViewModel) that nothing in this version subscribes
		/// <summary>
		/// When a navigationitem (top left) is clicked
		/// </summary>
		private void OnNavigation(object sender, RoutedEventArgs e)
		{
			var newFocus = e.OriginalSource as CoverflowControl;
			if (newFocus != null)
			{
				OverwriteCurrentCoverflow(newFocus.ViewModel);
				MoveCameraAndSpotlightsToSpecificDate(_currentCoverflowsContainer.CurrentCoverflow.Position, true);
			}
		}

		//Occurrs not on double click
		private void HandleClickEvent(ImageItemInteractionEventArgs e)
		{
			CoverflowControl coverflowOfClickedElement = _currentCoverflowsContainer.Children.FirstOrDefault(i => Equals(i.ViewModel, e.ClickedElement));
            var clickType = e.ClickedElement.ClickBehavior;
			
			//When pressing a sidebarItem then ImageItemViewModelType this effect should NOT occur.
			var clickedSeries = _currentCoverflowsContainer.IfIsCurrentCoversFromSeries() && Equals(coverflowOfClickedElement?.ViewModel, e.ClickedElement);
			if (clickedSeries)
			{
				//Get the media.
				var selectedItem = (ITimelineItemViewModelBase) e.ClickedElement;
				
				//Item is Still null
				if (selectedItem == null)
				{
					return;
				}

				//Check that the link is valid
				var targetCoverflowViewModel = _currentCoverflowsContainer.Data.FirstOrDefault(t => t.Items.Contains(selectedItem));
				if (targetCoverflowViewModel == null)
				{
					return;
				}

				//Immediately Flow the stack because there wont be a single click event!
				coverflowOfClickedElement.FlowStackIfNeeded(e.ClickedElement.ImagePresenterControl);

				//OverWrite viewmodel and move to new targeted element
				if (coverflowOfClickedElement != _currentCoverflowsContainer.Children.FirstOrDefault())
				{
					MarkForScrolling(targetCoverflowViewModel);
				}

				_initialSelectedItem = (ITimelineItemViewModelBase) e.ClickedElement;
				ActivateElementInCoverflow(_initialSelectedItem);
				return;
			}

			//Data modificated by the user
			if (_movedDuringMouseButtonDown)
			{
				_movedDuringMouseButtonDown = false;
				return;
			}

			//Right click brings right Coverflow forward.
			if (e.MouseButton == MouseButton.Right)
			{
				//Item is Still null
				if (coverflowOfClickedElement == null)
				{
					return;
				}

				var targetCoverflowViewModel = _currentCoverflowsContainer.Data.FirstOrDefault(t => t.Items.Contains(e.ClickedElement));
				if (targetCoverflowViewModel == null)
				{
					return;
				}

				if (targetCoverflowViewModel != _currentCoverflowsContainer.CurrentCoverflow)
				{
					MarkForScrolling(targetCoverflowViewModel);
				}
			}

			//Sidebars only on lmb click.
			if ( coverflowOfClickedElement?.ViewModel != _currentCoverflowsContainer.CurrentCoverflow && ImageItemViewModel.ViewModelType == e.ClickedElement.ImagePresenterControl.ViewModel.ViewModelType)
			{
				return;
			}

			//Coverflow is Primary Selection is SINGLE
			var modifiers = e.ClickedElement.GetCoverflowViewModelKeyboardModifiers();
			// Without Ctrl or Shift this is a single selection; Ctrl alone changes nothing here.
			if (modifiers != KeyModifiers.Ctrl && modifiers != KeyModifiers.Shift)
			{
				SelectItem(e.ClickedElement, e.ClickedElement.GetCoverflowViewModelSingleSelectionModifier(), true);
			}

			//If Sidebarviewmodel i.e. patientregistrationcard
			else
			{
				// Sidebar items never take part in a Shift range selection.
				if (e.ClickedElement.ImagePresenterControl.ViewModel.ViewModelType == ImageItemViewModelType.Sidebar)
				{
					return;
				}
				//Coverflow is Secondary Selection is CTRL & Shift
				if (modifiers == KeyModifiers.Shift)
				{
					SelectFromInitialItemTo(e.ClickedElement);
				}
			}
		}

#endif

		private void SelectFromInitialItemTo(ITimelineItemViewModelBase to)
		{
			// Without an anchor, the range starts at the last item of the first coverflow.
			if (_initialSelectedItem == null)
			{
				_initialSelectedItem = _currentCoverflowsContainer.Data.FirstOrDefault()?.Items.LastOrDefault();
			}
			var from = _initialSelectedItem;
			if (from == null)
			{
				return;
			}
			
			var allItems = _currentCoverflowsContainer.Data.SelectMany(c => c.Items).ToList();
			// The endpoints are swapped so that from always comes first in the flattened order,
			// whatever the click direction.
			if (allItems.IndexOf(from) > allItems.IndexOf(to))
			{
				var temp = from;
				from = to;
				to = temp;
			}
			// The range includes both endpoints; for items A,B,C,D with from = B and to = D it is
			// B,C,D.
			var itemsInBetween = allItems.SkipWhile(i => !Equals(from,i)).TakeUntil(i => Equals(to, i)).ToList();
			// Active items outside the range are deactivated first, and only inactive items in the
			// range are activated, so items that are already in the right state get no redundant
			// IsActive change.
			allItems.Where(i=> i.IsSelected)
				.Except(itemsInBetween).ForEach(i => i.IsSelected = false);
			itemsInBetween.Where(i=>!i.IsSelected).ForEach(i => i.IsSelected = true);
		}

		#endregion

		#region Event handler

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// In the designer the workstation state is not touched.
			UpdateWorkstationState(false);
		}

		private void OnCoverflowCollectionChanged(object sender, EventArgs e)
		{
			SyncVisualControlsWithData();
		}
		#endregion

		#region Helper methods

		private void OnSwitchPatientSessionsViewAction()
		{
			// A second switch request is ignored while the animation runs or when the view model
			// refuses session view.
			if (_timelineSwitchAnimationPlaying || _viewModel.CanSwitchToSessionView() == false)
			{
				return;
			}
			StartChangingViewModeAction?.Invoke();
			if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
			{
				// The animation plays reversed when leaving media view and forward when leaving
				// session view.
				_timelineSwitchAnimation.IsClockwise = false;
			}
			else
			{
				_timelineSwitchAnimation.IsClockwise = true;
			}
			_timelineSwitchAnimationPlaying = true;
			_timelineSwitchAnimation.Play();
		}

		private void OnSwitchCurrentViewMode()
		{
			var viewMode = ViewMode;
			if (viewMode.Equals(TimelineViewMode.MEDIA_VIEW))
			{
				SetViewMode(TimelineViewMode.SESSION_VIEW);
			}
			else if (viewMode.Equals(TimelineViewMode.SESSION_VIEW))
			{
				SetViewMode(TimelineViewMode.MEDIA_VIEW);
			}
		}

		private void SetViewMode(TimelineViewMode viewMode)
		{
			// Handlers are detached before ViewMode changes and reattached after, so they are
			// bound to the view model of the new mode.
			UnregisterVmEventhandlers(false);
			ViewMode = viewMode;
			RegisterVmEventHandlers(false);
			// The carpet and camera are rebuilt after the mode change because the number of
			// coverflows depends on the mode.
			SetCarpetGeometry();
			ResetCamera();
		}

		private void ResetCamera()
		{
			// The camera goes to index 0 without animation, and the first coverflow, or null when
			// there is none, becomes current.
			MoveCameraAndSpotlightsToSpecificDate(0, false);
			_currentCoverflowsContainer.CurrentCoverflow = _currentCoverflowsContainer.Data.FirstOrDefault();
		}
		private void OnSwitchAnimationCompleted()
		{
			// The mode is switched only once the animation ends; clearing the playing flag last
			// keeps new switch requests blocked until the refresh is done.
			SetCurrentViewModelView();
			SynchronizeWorkstationItems();
			_currentCoverflowsContainer.RequestVisualItemsRefresh();
			_timelineSwitchAnimationPlaying = false;
		}

		private void ViewportOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			_imageDataToDrag.Clear();
			_isDragging = false;
		}
		#endregion
	}
}
