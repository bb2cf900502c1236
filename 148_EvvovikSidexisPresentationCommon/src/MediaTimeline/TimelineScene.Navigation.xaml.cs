/*
 * Handles keyboard navigation through the items of the current coverflow, and the event wiring
 * between this control and its view model. Horizontal navigation moves an index through the
 * current coverflow's items and, depending on the key modifier, selects one item exclusively,
 * selects a range from the initial item to the new one, or only moves activation. The shared state
 * is _lastActivatedItem: every activation helper deactivates the old item before storing and
 * activating the new one. Some event handlers belong to the active view model and container,
 * others to both the media and session view models, and each Register method is mirrored by an
 * Unregister method that removes the same handlers.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Presentation.Common;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using Evvovik.Sidexis.Common.Resources;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using VelnoLin.Tools.EventArguments;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Navigates the timeline visual in the horizontal direction.
        /// </summary>
        /// <param name="direction">The direction of the navigation.</param>
        private void NavigateHorizontal(int direction, TimelineView.KeyModifiers mod = TimelineView.KeyModifiers.None)
        {
            int index;
            List<ITimelineItemViewModelBase> elements;

            // Nothing to navigate when no current coverflow is set and the current view model has
            // none to fall back to.
            if (!HasCurrentCoverflow())
                return;

            // When the last activated item is not in the current coverflow, for example because it
            // is null or belongs to another coverflow, navigation starts at the coverflow's last
            // item and the method returns without applying direction.
            if (!_currentCoverflowsContainer.CurrentCoverflow.Items.Contains(_lastActivatedItem))
            {
                switch (mod)
                {
                    case TimelineView.KeyModifiers.None:
                        SelectLatestInCoverflowExclusive(_currentCoverflowsContainer.CurrentCoverflow, mod);
                        break;

                    case TimelineView.KeyModifiers.Shift:
                        // Activation moves first, so SelectFromInitialItemTo receives the newly
                        // activated item as the end of the range.
                        ActivateLatestInCoverflow(_currentCoverflowsContainer.CurrentCoverflow);
                        SelectFromInitialItemTo(_lastActivatedItem);
                        break;

                    case TimelineView.KeyModifiers.Ctrl:
                        // Ctrl only moves activation and leaves the selection untouched.
                        ActivateLatestInCoverflow(_currentCoverflowsContainer.CurrentCoverflow);
                        break;
                }

                return;
            }

            // Items is copied to a list so that IndexOf and Count can be used for the index
            // arithmetic.
            elements = _currentCoverflowsContainer.CurrentCoverflow.Items.ToList();

            // Example: with five items and the last activated at index 4, direction +1 gives 5,
            // which is clamped to 4. At index 0, direction -1 gives -1, which is clamped to 0.
            // Navigation therefore stops at the ends rather than wrapping.
            index = elements.IndexOf(_lastActivatedItem) + direction;

            // keep the index inside the coverflow
            if (index < 0)
                index = 0;

            if (index >= elements.Count)
                index = elements.Count - 1;

            // Apply direction to the last activated item
            switch (mod)
            {
                case TimelineView.KeyModifiers.None:
                    SelectElementInCoverflowExclusive(_currentCoverflowsContainer.CurrentCoverflow, index, mod);
                    break;

                case TimelineView.KeyModifiers.Shift:
                    ActivateElementInCoverflow(_currentCoverflowsContainer.CurrentCoverflow, index);
                    SelectFromInitialItemTo(_lastActivatedItem);
                    break;

                case TimelineView.KeyModifiers.Ctrl:
                    ActivateElementInCoverflow(_currentCoverflowsContainer.CurrentCoverflow, index); //if control only change active element, nothing is selected
                    break;
            }
        }

        /// <summary>
        /// Selects the last element in the specified coverflow view model.
        /// </summary>
        /// <param name="cvm">The coverflow view model.</param>
        private void ActivateLatestInCoverflow(ICoverflowViewModel cvm)
        {
            if (cvm == null)
                return;

            if (cvm.Items == null)
                return;

            // For an empty coverflow Count() - 1 is -1, which ActivateElementInCoverflow rejects,
            // so activation stays where it was.
            ActivateElementInCoverflow(cvm, cvm.Items.Count() - 1);
        }

        /// <summary>
        /// Selects the element in the specified coverflow view model at the given index.
        /// </summary>
        /// <param name="cvm">The coverflow view model.</param>
        /// <param name="index">The index of the element to select.</param>
        private void ActivateElementInCoverflow(ICoverflowViewModel cvm, int index)
        {
            ITimelineItemViewModelBase itemAtIndex;
            if (cvm == null)
                return;

            // Only negative indices are guarded. The index must also be below the item count,
            // because ElementAt throws past the end. The callers here either clamp the index or
            // pass Count() - 1.
            if (index < 0)
                return;

            itemAtIndex = cvm.Items.ElementAt(index);

            // The previous item is deactivated before the field is overwritten; otherwise it would
            // stay activated with nothing left referring to it.
            if (_lastActivatedItem != null)
                DeactivateItem(_lastActivatedItem);

            _lastActivatedItem = itemAtIndex;
            ActivateItem(itemAtIndex);
        }

        /// <summary>
        /// Selects the given element.
        /// </summary>
        /// <param name="item">The element which shall be selected.</param>
        private void ActivateElementInCoverflow(ITimelineItemViewModelBase item)
        {
            // Performs the same activation swap as the index overload, but does not check that the
            // item belongs to any coverflow; a null item is stored and passed to ActivateItem
            // unchanged.
            if (_lastActivatedItem != null)
                DeactivateItem(_lastActivatedItem);

            _lastActivatedItem = item;
            ActivateItem(item);
        }

        /// <summary>
        /// Selects the coverflow's last item exclusively. An empty coverflow goes through the same
        /// -1 index path as in ActivateLatestInCoverflow.
        /// </summary>
        private void SelectLatestInCoverflowExclusive(ICoverflowViewModel cvm, TimelineView.KeyModifiers keyKeyModifier)
        {
            if (cvm == null)
                return;

            if (cvm.Items == null)
                return;
            
            SelectElementInCoverflowExclusive(cvm, cvm.Items.Count() - 1, keyKeyModifier);
        }

        private void SelectElementInCoverflowExclusive(ICoverflowViewModel cvm, int index,
            TimelineView.KeyModifiers keyKeyModifier)
        {
            // Clearing the selection across the current container first is what makes the
            // selection exclusive. SelectItem then reads _lastActivatedItem after the activation
            // step, so if that step returns early, the previously activated item is the one
            // selected.
            UnselectAllElements(_currentCoverflowsContainer);
            ActivateElementInCoverflow(cvm, index);
            SelectItem(_lastActivatedItem, keyKeyModifier, false);
        }

        /// <summary>
        /// Checks if a coverflow exists in the containers coverflow.
        /// </summary>
        private bool HasCurrentCoverflow()
        {
            // Falls back to the first coverflow of the current view model and stores it, so later
            // calls find it already set.
            if (_currentCoverflowsContainer.CurrentCoverflow == null)
            {
                if (_viewModel.Current.Coverflows.Count() == 0)
                    return false;

                _currentCoverflowsContainer.CurrentCoverflow = _viewModel.Current.Coverflows.First();
            }
            return true;
        }

        /// <summary>
        /// Sets the tactile mouse cursor when hovering over a timeline item.
        /// </summary>
        private void OnItemMouseEnterEvent()
        {
            if (_viewModel == null)
                return;

            // Shows a hand cursor while the pointer is over an item; without a view model there is
            // nothing to set.
            _viewModel.TimelineCursor = Cursors.Hand;
        }

        /// <summary>
        /// Resets the mouse cursor when it leaves the hover over a timeline item.
        /// </summary>
        private void OnItemMouseLeaveEvent()
        {
            // Null clears the cursor that was set when the pointer entered.
            if (_viewModel != null)
                _viewModel.TimelineCursor = null;
        }

        private void VisibleChangedEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the control becomes visible; each time it is shown it returns to
            // media view.
            if (!IsVisible)
                return;

            if (!ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
                SetViewMode(TimelineViewMode.MEDIA_VIEW);

            // The switch to media view runs even without a view model; only the camera reset needs
            // one.
            if (_viewModel == null)
                return;

            ResetCamera();
        }

        #region view model callback registrations

        /// <summary>
        /// Deregisters all event handlers between view and view model.
        /// </summary>
        private void UnregisterAllEventHandlers()
        {
            // Handlers tied to the current view model are removed first, with setData true so that
            // both containers' Data is cleared as well.
            UnregisterVmEventhandlers(true);
            // OnSwitchPatientSessionsViewAction handles both this action and the session view
            // model's switch-back event.
            _viewModel.SwitchPatientSessionViewAction -= OnSwitchPatientSessionsViewAction;

            _viewModel.TimelineMediaViewModel.CoverflowStructureChanged -=
                CoverflowsMediaContainer.RequestVisualItemsRefresh;

            _viewModel.TimelineSessionViewModel.SwitchBackToMediaViewEvent -=
                OnSwitchPatientSessionsViewAction;

            _viewModel.TimelineSessionViewModel.ReleaseSessionSummaryEvent -= OnReleaseSessionSummaryEvent;
            _viewModel.TimelineSessionViewModel.UpdateFixedSessionSummaryEvent -=
                OnUpdateFixedSessionSummaryEvent;

            _viewModel.TimelineSessionViewModel.CoverflowStructureChanged -=
                CoverflowsSessionContainer.RequestVisualItemsRefresh;
        }

        /// <summary>
        /// Registers all event handlers between view and view model.
        /// </summary>
        private void RegisterAllEventHandlers()
        {
            // Mirrors UnregisterAllEventHandlers. Because += adds a handler again on every call,
            // calls must alternate with the unregister method to avoid duplicate invocations.
            RegisterVmEventHandlers(true);
            _viewModel.TimelineMediaViewModel.CoverflowStructureChanged +=
                CoverflowsMediaContainer.RequestVisualItemsRefresh;

            _viewModel.SwitchPatientSessionViewAction += OnSwitchPatientSessionsViewAction;

            _viewModel.TimelineSessionViewModel.SwitchBackToMediaViewEvent +=
                OnSwitchPatientSessionsViewAction;

            _viewModel.TimelineSessionViewModel.ReleaseSessionSummaryEvent += OnReleaseSessionSummaryEvent;
            _viewModel.TimelineSessionViewModel.UpdateFixedSessionSummaryEvent +=
                OnUpdateFixedSessionSummaryEvent;

            _viewModel.TimelineSessionViewModel.CoverflowStructureChanged +=
                CoverflowsSessionContainer.RequestVisualItemsRefresh;
        }

        /// <summary>
        /// Unregisters the event handlers of the specific view model.
        /// </summary>
        private void UnregisterVmEventhandlers(bool setData = true)
        {
            // Handlers are removed from whatever _viewModel.Current and
            // _currentCoverflowsContainer refer to now. This must therefore run before either is
            // switched to another view model or container, with RegisterVmEventHandlers called
            // afterwards.
            _viewModel.Current.SelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
            _viewModel.Current.CoverflowStructureChanged -= SetCarpetGeometry;
            _viewModel.Current.CoverflowStructureChanged -=
                _currentCoverflowsContainer.RequestVisualItemsRefresh;

            // Only TimelineMediaViewModel exposes BrushesUpdated, so this subscription exists only
            // while a media view model is current.
            if (_viewModel.Current is TimelineMediaViewModel activeMediaViewModel)
                activeMediaViewModel.BrushesUpdated -= ViewModelOnBrushesUpdated;

            // With setData false, both containers keep their Data and only the handlers are moved.
            if (setData)
            {
                CoverflowsMediaContainer.Data = null;
                CoverflowsSessionContainer.Data = null;
            }

            _currentCoverflowsContainer.ShowMediaSummaryEvent -= ShowMediaSummary;
            _currentCoverflowsContainer.HideMediaSummaryEvent -= HideMediaSummary;
            _currentCoverflowsContainer.FixMediaSummaryEvent -= FixMediaSummary;
            _currentCoverflowsContainer.ImageMouseDownEvent -= ImageItemMouseDown;
        }

        /// <summary>
        /// Registers the event handlers of the specific view model.
        /// </summary>
        private void RegisterVmEventHandlers(bool setData = true)
        {
            _viewModel.Current.CoverflowStructureChanged += SetCarpetGeometry;
            _viewModel.Current.SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            _viewModel.Current.CoverflowStructureChanged +=
                _currentCoverflowsContainer.RequestVisualItemsRefresh;

            if (_viewModel.Current is TimelineMediaViewModel activeMediaViewModel)
                activeMediaViewModel.BrushesUpdated += ViewModelOnBrushesUpdated;
            
            if (setData)
            {
                // Each container gets its image repository before its Data. Both containers
                // receive data whichever one is current.
                CoverflowsMediaContainer.ImageRepository = _viewModel.TimelineMediaViewModel.ImageRepository;
                CoverflowsSessionContainer.ImageRepository = _viewModel.TimelineSessionViewModel.ImageRepository;
                CoverflowsMediaContainer.Data = _viewModel.TimelineMediaViewModel.Coverflows;
                CoverflowsSessionContainer.Data = _viewModel.TimelineSessionViewModel.Coverflows;
            }

            _currentCoverflowsContainer.ShowMediaSummaryEvent += ShowMediaSummary;
            _currentCoverflowsContainer.HideMediaSummaryEvent += HideMediaSummary;
            _currentCoverflowsContainer.FixMediaSummaryEvent += FixMediaSummary;
            _currentCoverflowsContainer.ImageMouseDownEvent += ImageItemMouseDown;
        }

        /// <summary>
        /// Sets the currently selected viewmode view model.
        /// </summary>
        private void SetCurrentViewModelView()
        {
            if (_viewModel == null)
                return;

            // View modes other than media and session leave the view model's current view
            // unchanged.
            if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
            {
                _viewModel.SetMediaViewAsCurrent();
                return;
            }

            if (ViewMode.Equals(TimelineViewMode.SESSION_VIEW))
            {
                _viewModel.SetSessionViewAsCurrent();
            }
        }
        #endregion
        /// <summary>
        /// Subscribed only while the current view model is a TimelineMediaViewModel; each brush
        /// update invalidates the current container's model.
        /// </summary>
        private void ViewModelOnBrushesUpdated(object sender, EventArgs eventArgs)
        {
            _currentCoverflowsContainer.InvalidateModel();
        }
    }
}
