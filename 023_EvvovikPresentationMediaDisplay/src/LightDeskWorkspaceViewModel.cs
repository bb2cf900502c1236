/*
 * Presents a light-desk workspace model as a set of selectable, stackable elements (media frames
 * and placeholders) with commands for selection, maximizing, closing, scaling, rotating, printing
 * and image swapping. Changes from the model reach the view model through a property listener
 * attached in AttachToModel, which re-synchronizes the element collection and mirrors the model's
 * current element and maximized frame; user actions flow back by writing to the model's properties
 * and methods. CurrentElementViewModelLock guards the selected element and IsSwapOngoingLock
 * guards the swap flag, because the swap workflow runs partly on a task and partly on the
 * dispatcher. Z-indices are renumbered from 1 upward whenever the selection changes, and the
 * selected element is lifted above the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Callbacks.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using Evvovik.Business.MediaDisplay;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Business.Model.Contracts.Events;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.Exposure.Client.Viewsets.Editor.Views;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
	/// <summary>
	/// Represents the view model for a light desk workspace.
	/// </summary>
	public class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>, ILightDeskWorkspaceViewModel
	{
		#region Fields
		/// <summary>
		///   Observable collection of view requests.
		/// </summary>
		private readonly CachedObservable<IRequest> _viewRequests;

		/// <summary>
		/// Specific command for change media view
		/// </summary>
		private readonly OwsUICommand<OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType>> _changeMediaViewCommand;

        /// <summary>
        /// Keeps MediaWorkspaceElementViewModels in step with the model's frames and placeholders;
        /// ModelChanged and the collection listeners in AttachToModel pass it the model's items as
        /// plain objects on each change.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<object, ILightDeskElementViewModel> _mediaFrameViewModelCollectionSynchronizer;

        /// <summary>
        /// The maximized frame view model.
        /// </summary>
        private ILightDeskMediaFrameViewModel _maximizedFrameViewModel;

		/// <summary>
		/// The current frame view model.
		/// </summary>
		private ILightDeskElementViewModel _currentElementViewModel;

        /// <summary>
        /// The property listener used in <see cref="AttachToModel" />.
        /// </summary>
        private INotifyPropertyChangedTalkThroughListener _propertyListener;

        /// <summary>
        /// The scroll position is saved here when a media frame is maximized and can be used to perform 
        /// panning to that position when the frame is demaximized again.
        /// </summary>
        private Point _scrollPositionBeforeMaximize;

        /// <summary>
        /// The current vertical scroll offset.
        /// </summary>
        private double _verticalScrollOffset;

        /// <summary>
        /// The current horizontal scroll offset.
        /// </summary>
        private double _horizontalScrollOffset;
        #endregion

        #region Properties

        /// <summary>The currently selected element.</summary>
        public ILightDeskElementViewModel CurrentElement
        {
            get
            {
                // Reads are locked as well as writes, so a reader never observes a half-finished
                // swap of the selected element made by PerformUpdateCurrentElementByModel or the
                // setter below.
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel;
                }
            }
            set
            {
                ILightDeskElementViewModel oldValue;
                // Only the comparison and the assignment happen inside the lock; the model writes,
                // z-index work and change notification below run outside it, so handlers that read
                // CurrentElement again cannot block on this lock.
                lock (CurrentElementViewModelLock)
                {
                    if (_currentElementViewModel == value)
                    {
                        return;
                    }

                    // oldValue is read after the assignment, so it holds the new value, and
                    // UpdateCurrentElementZIndex below therefore lifts the newly selected element
                    // above all others.
                    _currentElementViewModel = value;
                    oldValue = _currentElementViewModel;
                }

                // Exactly one of these two casts can succeed, so the model receives the new
                // element for its kind and null for the other kind; selecting a placeholder clears
                // the model's current frame and vice versa.
                CurrentPlaceholder = value as PlaceholderViewModel;
                CurrentMediaFrame = value as ILightDeskMediaFrameViewModel;
                // Compacts all z-indices to 1..n first, so that the following max + 1 step stays
                // small; for example, indices 2, 5 and 9 become 1, 2 and 3, and the new current
                // element then receives 4.
                RearrangeZIndices();
                UpdateCurrentElementZIndex(oldValue, MediaWorkspaceElementViewModels.ToList());
                RaisePropertyChanged(() => CurrentElement);
            }
        }

        /// <summary>Gets a value indicating whether there is a maximized frame.</summary>
        public bool HasMaximizedFrame
        {
            get { return _maximizedFrameViewModel != null; }
        }

        /// <summary>The horizontal scroll offset.</summary>
        public double HorizontalScrollOffset
        {
            get { return _horizontalScrollOffset; }
            set { CompareSetRaiseProperty(ref _horizontalScrollOffset, value, () => HorizontalScrollOffset); }
        }

        /// <summary>The size of the visible area on the light desk.</summary>
        public Size LightDeskSize
        {
            // Passes straight through to the model; a change reaches
            // UpdateMaximizedFrameOnVisibleSizeChanged through the VisibleSize listener attached
            // in AttachToModel when the model reports it.
            get { return Model.VisibleSize; }
            set { Model.VisibleSize = value; }
        }

        /// <summary>The maximized media frame (or null if there is no maximized frame).</summary>
        public ILightDeskMediaFrameViewModel MaximizedFrame
        {
            get { return _maximizedFrameViewModel; }
            private set
            {
                // The extra callback raises HasMaximizedFrame only when the stored value actually
                // changes, since HasMaximizedFrame is derived from the same field.
                CompareSetRaiseProperty(ref _maximizedFrameViewModel, value,
                                        () => RaisePropertyChanged(() => HasMaximizedFrame),
                                        () => MaximizedFrame);

                // This loop runs even when the value did not change, so every frame's IsMaximized
                // and IsParentInMaximizedMode flags are reasserted; with a null value all frames
                // end up neither maximized nor in maximized mode.
                foreach (var element in MediaWorkspaceElementViewModels)
                {
                    var mediaFrame = element as ILightDeskMediaFrameViewModel;
                    if (mediaFrame != null)
                    {
                        // Reference comparison makes exactly the chosen frame report IsMaximized;
                        // every other frame only learns that its parent is in maximized mode.
                        mediaFrame.IsMaximized = ReferenceEquals(value, mediaFrame);
                        mediaFrame.IsParentInMaximizedMode = value != null;
                    }
                }
            }
        }

        /// <summary>The observable collection of views for the work area.</summary>
        public ReadOnlyObservableCollection<ILightDeskElementViewModel> MediaWorkspaceElementViewModels { get; }

        /// <summary>The vertical scroll offset.</summary>
        public double VerticalScrollOffset
        {
            get { return _verticalScrollOffset; }
            set { CompareSetRaiseProperty(ref _verticalScrollOffset, value, () => VerticalScrollOffset); }
        }

        /// <summary>
        ///   Observable collection of view requests.
        /// </summary>
        public IObservable<IRequest> ViewRequests => _viewRequests;

        /// <summary>
        /// Gets the command for navigating the next frame.
        /// </summary>
        public IOwsUICommand NextFrameCommand { get; }

        /// <summary>
        /// Gets the command for printing the current frame.
        /// </summary>
        public IOwsUICommand PrintFrameCommand { get; }

        /// <summary>
        /// Gets the command for maximizing a certain frame to fill the LightDesk.
        /// </summary>
        public IOwsUICommand<OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>> SpecificFrameMaximizeCommand { get; }

        /// <summary>
        /// Gets the command for demaximizing the maximized frame.
        /// </summary>
        public IOwsUICommand MaximizedFrameDemaximizeCommand { get; }

        /// <summary>
        /// Gets the command for toggling the maximized state of the current frame.
        /// </summary>
        public IOwsUICommand CurrentFrameToggleMaximizeCommand { get; }

        /// <summary>
        /// Gets the command for closing of a frame.
        /// </summary>
        public IOwsUICommand<OwsSourceContextUICommandArg<ILightDeskElementViewModel>> SpecificFrameCloseCommand { get; }

        /// <summary>
        /// Gets the command which shall be triggered to change a certain media view type to a defined new media view type
        /// </summary>
        public override ICommand ChangeMediaViewCommand
        {
            get
            {
                return _changeMediaViewCommand;
            }
        }

        /// <summary>
        /// Gets the command for maximizing the current frame.
        /// </summary>
        public IOwsUICommand CurrentFrameMaximizeCommand { get; }

        /// <summary>
        /// Gets the command for closing the current frame.
        /// </summary>
        public IOwsUICommand CurrentFrameCloseCommand { get; }

        /// <summary>
        /// Gets the command for panning the current frame.
        /// </summary>
        IOwsUICommand<Vector> ILightDeskWorkspaceViewModel.CurrentFramePanCommand
        {
            // Explicit interface implementations expose the base class pan and zoom commands under
            // the ILightDeskWorkspaceViewModel contract without adding new public members here.
            get { return base.CurrentFramePanCommand; }
        }

        /// <summary>
        /// Gets the command for zooming the current frame.
        /// </summary>
        IOwsUICommand<double> ILightDeskWorkspaceViewModel.CurrentFrameZoomCommand
        {
            get { return base.CurrentFrameZoomCommand; }
        }

        /// <summary>
        /// Gets the command for scaling the current element.
        /// </summary>
        public IOwsUICommand<double> CurrentFrameScaleCommand { get; }

        /// <summary>
        /// Gets the command for rotating the current frame.
        /// </summary>
        public IOwsUICommand<double> CurrentFrameRotateCommand { get; }

        /// <summary>
        /// Gets the command for removing the selected measurement.
        /// </summary>
        public ICommand RemoveSelectedMeasurementCommand { get; }

        /// <summary>
        /// Protected property for CurrentElem.
        /// </summary>
        protected object CurrentElementViewModelLock { get; }

        /// <summary>
        /// Protected property for IsSwapping.
        /// </summary>
        protected object IsSwapOngoingLock { get; }

        /// <summary>
        /// Gets or sets the current media frame.
        /// </summary>
        protected ILightDeskMediaFrameViewModel CurrentMediaFrame
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel as ILightDeskMediaFrameViewModel;
                }
            }
            set
            {
                // A null value clears the model's current frame directly; a non-null value is
                // written only when it differs from the model's current frame, which avoids
                // clearing annotation selections on a redundant assignment.
                if (value != null)
                {
                    // If model's current frame is same as the value - skip loop
                    if (Model.CurrentMediaFrame != value.InnerViewModel.Model)
                    {
                        // Before switching to another frame, every annotation of every frame in
                        // the model is deselected, so no selection survives from the previously
                        // current frame.
                        foreach (var mff in Model?.MediaFrames)
                        {
                            foreach (var dbObj in mff?.Annotations)
                            {
                                // Reset IsSelected property
                                dbObj.IsSelected = false;
                            }
                        }

                        // The model stores the inner frame model, not the outer light-desk view
                        // model; UpdateCurrentElementByModel later maps it back by comparing
                        // InnerViewModel.Model.
                        Model.CurrentMediaFrame = value.InnerViewModel.Model;
                    }
                }
                else
                {
                    // Setting null here happens whenever CurrentElement is set to a placeholder or
                    // to nothing.
                    Model.CurrentMediaFrame = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current placeholder.
        /// </summary>
        protected PlaceholderViewModel CurrentPlaceholder
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel as PlaceholderViewModel;
                }
            }
            set
            {
                // The placeholder's model, or null, is handed to the model; the CurrentPlaceholder
                // listener in AttachToModel then calls UpdateCurrentElementByModel when the model
                // reports the change.
                Model.CurrentPlaceholder = value?.Model;
            }
        }

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        protected IOwsEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the dispatcher context.
        /// </summary>
        protected IUIDispatcherContext DispatcherContext { get; }

        /// <summary>
        /// The logger service.
        /// </summary>
        protected ILoggerService LoggerService { get; }

        /// <summary>
        /// Gets the media session manager.
        /// </summary>
        protected IMediaSessionManager MediaSessionManager { get; }

        /// <summary>
        /// The eraser.
        /// </summary>
        protected IMediaEraserWorkflow MediaEraser { get; }

        /// <summary>
        /// The media hider.
        /// </summary>
        protected IHideMediaWorkflow MediaHider { get; }

        /// <summary>
        /// The media mover.
        /// </summary>
        protected IMoveMediaWorkflow MediaMover { get; }

        /// <summary>
        /// Gets the factory method for creating outer <see cref="ILightDeskMediaFrameViewModel"/> instances.
        /// </summary>
        protected Func<LightDeskMediaFrameViewModel> OuterMediaFrameViewModelFactory { get; }

        /// <summary>
        /// Gets the factory method for creating new instances of placeholder view models.
        /// </summary>
        protected Func<PlaceholderViewModel> PlaceholderViewModelFactory { get; }

        /// <summary>
        /// The user input controller.
        /// </summary>
        protected IUserInputController UserInputController { get; }

        /// <summary>
        /// The viewset changed broker.
        /// </summary>
        protected IViewsetChangedBroker ViewsetChangedBroker { get; }

        /// <summary>
        /// The viewset repository.
        /// </summary>
        protected IViewsetRepository ViewsetRepository { get; }

        /// <summary>
        /// Gets the viewbox render strategy.
        /// </summary>
        protected IViewboxRenderStrategy ViewboxRenderStrategy { get; }

        /// <summary>
        /// Gets the viewset mutation service.
        /// </summary>
        protected IViewsetMutationService ViewsetMutationService { get; }

        /// <summary>
        /// Gets the zoom priority.
        /// </summary>
        protected double ZoomPriority { get; }

        /// <summary>
        /// Gets or sets the swapping view model.
        /// </summary>
        protected SwappingViewModel SwappingViewModel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is swap ongoing.
        /// </summary>
        protected bool IsSwapOngoing { get; set; }

        #endregion Properties

        /// <inheritdoc />
        public void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            // The cast selects the IDataTarget<IMediaSummaryContainer> overload of Add on the
            // model; any exception it throws is handled by TryDoAdd.
            TryDoAdd(() => ((IDataTarget<IMediaSummaryContainer>)Model).Add(media));
        }

        /// <inheritdoc />
        public void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor)
        {
            // Adds media positioned at anchor; centeredAnchor is passed unchanged to the model,
            // which decides how the anchor is used.
            TryDoAdd(() => Model.Add(media, anchor, centeredAnchor));
        }

        /// <inheritdoc />
        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            // Answers directly from the model without the exception handling used by the Add
            // methods.
            return ((IDataTargetBase<IMediaSummaryContainer>)Model).CanAdd(items);
        }

        /// <inheritdoc />
        public void ElementEdited()
        {
            Model.ElementEdited();
        }

        /// <inheritdoc />
        public void MoveElement(ILightDeskElementViewModel element, double x, double y)
        {
            // Both casts are tried independently; an element that is neither a media frame with a
            // model nor a placeholder with a model is left where it is.
            var mediaFrame = element as LightDeskMediaFrameViewModel;
            if (mediaFrame?.InnerViewModel?.Model != null)
            {
                Model.SetFramePosition(mediaFrame.InnerViewModel.Model, x, y);
            }

            // Positions go to the model rather than to the view model; the view model picks them
            // up from its model.
            var placeholder = element as PlaceholderViewModel;
            if (placeholder?.Model != null)
            {
                Model.SetPlaceholderPosition(placeholder.Model, x, y);
            }
        }

        /// <inheritdoc />
        protected override bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            // The change-view command's availability and effect are both decided by the model
            // using the frame's model and the target MFType.
            return Model.CanChangeMediaFrame(frame.Model, toType);
        }

        /// <inheritdoc />
        protected override void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            Model.ChangeMediaFrame(frame.Model, toType);
        }

        /// <inheritdoc />
        protected override bool IsFrameInFmxMode(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            // The viewsetScanOrder argument is not used; the answer comes solely from the model's
            // viewset check, and "== true" turns a missing model or frame model (null result) into
            // false.
            return Model?.IsFrameInViewsetMode(frameViewModel?.Model) == true;
        }

        /// <inheritdoc />
        protected override bool CanFramePerformFmxRetake(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            return Model?.CanFramePerformViewsetRetake(frameViewModel?.Model) == true;
        }

        /// <inheritdoc />
        protected override void ModelChanged(ILightDeskWorkspaceModel oldModel, ILightDeskWorkspaceModel newModel)
        {
            // The base class runs first; afterwards the listener moves from the old model to the
            // new one.
            base.ModelChanged(oldModel, newModel);

            // Detaching before attaching keeps events from the old model from touching this view
            // model once it shows another model.
            if (oldModel != null)
            {
                _propertyListener.Detach(oldModel);
            }

            if (newModel == null)
            {
                return;
            }

            AttachToModel(newModel);

            // The element collection must be filled before the two calls below, because both
            // search MediaWorkspaceElementViewModels for the view model that matches a model.
            _mediaFrameViewModelCollectionSynchronizer.Synchronize(newModel.GetItems().Select(item => (object)item));

            // The current frame takes precedence; the placeholder is used only when the model has
            // no current frame.
            UpdateCurrentElementByModel(newModel.CurrentMediaFrame ?? newModel.CurrentPlaceholder);
            UpdateMaximizedFrame();
        }

        /// <summary>
        /// Checks whether the specified frame can be maximized.
        /// </summary>
        /// <param name="commandArgument">the frame to maximize</param>
        /// <returns>Always true.</returns>
        private static bool CanExecuteMaximizeSpecificFrame(
                OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            return true;
        }

        /// <summary>Updates the ZIndex of the current element.</summary>
        /// <param name="current">The current element.</param>
        /// <param name="all">All elements.</param>
        private static void UpdateCurrentElementZIndex(ILightDeskElementViewModel current,
                IReadOnlyList<ILightDeskElementViewModel> all)
        {
            if (current == null)
            {
                return;
            }

            // An empty list yields 0, so the element gets 1.
            var max = all.Any() ? all.Max(item => item.ZIndex) : 0;

            // Worked example: indices 1, 2 and 3 give max 3 and the element gets 4; when max is
            // already int.MaxValue the element shares that value instead of overflowing.
            current.ZIndex = max == int.MaxValue ? max : max + 1;
        }

        /// <summary>Updates the z-indices of all elements (assuming there shouldn't be any gaps).</summary>
        /// <param name="elements">The elements.</param>
        private static void UpdateZIndices(IReadOnlyList<ILightDeskElementViewModel> elements)
        {
            // Worked example: a frame at 3, a placeholder at 1, a frame at 0 and a placeholder at
            // -2 become 2, 1, 4 and 3; positive indices keep their relative order first, then
            // non-positive placeholders, then non-positive frames.
            var positiveList =
                    elements.Where(item => item.ZIndex > 0).OrderBy(item => item.ZIndex).ToList();

            // All elements without a positive index
            var all = elements.Where(item => !positiveList.Contains(item)).ToList();

            // Media frames without a positive index
            var zero = all.Where(item => item is ILightDeskMediaFrameViewModel).ToList();

            // Placeholders without a positive index
            var negative = all.Where(item => item is PlaceholderViewModel).ToList();

            // Non-positive elements that are neither frames nor placeholders are not renumbered
            // and keep their old index.
            var count = 0;
            // Concatenation order decides stacking: non-positive placeholders are numbered below
            // non-positive frames, so such frames end up drawn above such placeholders.
            foreach (var item in positiveList.Concat(negative).Concat(zero))
            {
                item.ZIndex = ++count;
            }
        }

        /// <summary>
        /// Appends five entries to the frame's context menu: hide, unhide, delete, restore and swap
        /// images. Each entry receives an action, an enabled check that is evaluated on demand, a
        /// tooltip, an icon and a visibility check, so the menu follows the media's current state.
        /// </summary>
        private void CreateMediaFrameContextMenu(IMediaFrameViewModel frame)
        {
            #region Hide Media

            // Hide and unhide are mutually exclusive through their visibility checks: hide shows
            // only while the media root is not hidden, unhide only while it is.
            ContextMenuItem hideContextMenu = new ContextMenuItem(null,
                                                                  Evvovik.MediaDisplay.Resources.Properties.Resources.HideMediaContextMenu,
                                                                  () =>
                                                                  {
                                                                      MediaHider.HideMedia(frame.Model.MediaRoot, false);
                                                                  },
                                                                  () =>
                                                                  {
                                                                      // Enabled unless the hide workflow's check result
                                                                      // reports a rejection.
                                                                      return !MediaHider.CanHideMedia(frame.Model.MediaRoot)
                                                                          .IsRejected();
                                                                  },
                                                                  Evvovik.MediaDisplay.Resources.Properties.Resources.HideMediaContextMenuTooltip,
                                                                  "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconHideMedia.png",
                                                                  disabledToolTip:
                                                                  Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledHideMediaContextMenuTooltip,
                                                                  isVisible: () =>
                                                                 {
                                                                     return !frame.Model.MediaRoot.IsHidden;
                                                                 });

            frame.ContextMenuConfig.Children.Add(hideContextMenu);

            #endregion Hide Media

            #region Unhide Media

            // Unhide passes the same resource for label and tooltip and sets no disabled tooltip.
            ContextMenuItem unhideContextMenu = new ContextMenuItem(null,
                                                                    Evvovik.MediaDisplay.Resources.Properties.Resources.UnHideMediaContextMenu,
                                                                    () =>
                                                                    {
                                                                        MediaHider.UnHideMedia(frame.Model.MediaRoot);
                                                                    },
                                                                    () =>
                                                                    {
                                                                        return !MediaHider.CanUnHideMedia(frame.Model.MediaRoot).IsRejected();
                                                                    },
                                                                    Evvovik.MediaDisplay.Resources.Properties.Resources.UnHideMediaContextMenu,
                                                                    "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconVisible.png",
                                                                    isVisible: () =>
                                                                   {
                                                                       return frame.Model.MediaRoot.IsHidden;
                                                                   });

            frame.ContextMenuConfig.Children.Add(unhideContextMenu);

            #endregion Unhide Media

            #region Delete Media

            // Delete and restore form a similar pair keyed on the media root's IsDeleted state.
            ContextMenuItem deleteContextMenu = new ContextMenuItem(null,
                                                                    Evvovik.MediaDisplay.Resources.Properties.Resources.DeleteMediaContextMenu,
                                                                    () =>
                                                                    {
                                                                        MediaEraser.DeleteMedia(frame.Model.MediaRoot, false);
                                                                    },
                                                                    () =>
                                                                    {
                                                                        return !MediaEraser.CanDeleteMedia(frame.Model.MediaRoot)
                                                                           .IsRejected();
                                                                    },
                                                                    Evvovik.MediaDisplay.Resources.Properties.Resources.DeleteMediaContextMenuTooltip,
                                                                    "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconDeleteTb.png",
                                                                    disabledToolTip:
                                                                    Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledDeleteMediaContextMenuTooltip,
                                                                    isVisible: () =>
                                                                  {
                                                                      return !frame.Model.MediaRoot.IsDeleted;
                                                                  });

            frame.ContextMenuConfig.Children.Add(deleteContextMenu);

            #endregion Delete Media

            #region Restore Media

            ContextMenuItem restoreContextMenu = new ContextMenuItem(null,
                                                                     Evvovik.MediaDisplay.Resources.Properties.Resources.UndeleteMediaContextMenu,
                                                                     () =>
                                                                     {
                                                                         MediaEraser.RestoreMedia(frame.Model.MediaRoot);
                                                                     },
                                                                     () =>
                                                                     {
                                                                         return !MediaEraser.CanRestoreMedia(frame.Model.MediaRoot)
                                                                             .IsRejected();
                                                                     },
                                                                     Evvovik.MediaDisplay.Resources.Properties.Resources.UndeleteMediaContextMenu,
                                                                     "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconDeleteTb.png",
                                                                     disabledToolTip:
                                                                     Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledDeleteMediaContextMenuTooltip,
                                                                     isVisible: () =>
                                                                 {
                                                                     return frame.Model.MediaRoot.IsDeleted;
                                                                 });

            frame.ContextMenuConfig.Children.Add(restoreContextMenu);

            #endregion Restore Media

            #region Swap Images

            // Swapping is always visible; whether it is enabled depends on CanSwapImages at the
            // time the menu asks.
            ContextMenuItem swapImagesContextMenu = new ContextMenuItem(null,
                                                                        Evvovik.MediaDisplay.Resources.Properties.Resources.SwapImagesContextMenu,
                                                                        () =>
                                                                        {
                                                                            SwapImages(frame);
                                                                        },
                                                                        () =>
                                                                        {
                                                                            // Uses the overload that respects IsSwapOngoing, so
                                                                            // the entry is disabled while a swap is running.
                                                                            return CanSwapImages(frame);
                                                                        },
                                                                        Evvovik.MediaDisplay.Resources.Properties.Resources.SwapImagesContextMenuTooltip,
                                                                        "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconResetAll.png",
                                                                        disabledToolTip: Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledSwapImagesContextMenuTooltip,
                                                                        isVisible: () =>
                                                                        {
                                                                            return true;
                                                                        });

            // Items are appended, so they follow any entries already in the frame's
            // ContextMenuConfig.
            frame.ContextMenuConfig.Children.Add(swapImagesContextMenu);

            #endregion Swap Images
        }

        /// <summary>
        /// Registers one callback for each model property the view model mirrors; ModelChanged
        /// detaches all of them from the old model before attaching to the new one.
        /// </summary>
        private void AttachToModel(ILightDeskWorkspaceModel model)
        {
            if (model != null)
            {
                // Both the frame and the placeholder collections trigger the same full
                // synchronization from model.GetItems(), so the element list always reflects both
                // kinds together.
                _propertyListener.Attach<ILightDeskWorkspaceModel, IOwsReadOnlyList<IMediaFrameModel>>(model,
                                                                                       property => property.MediaFrames,
                                                                                       () => _mediaFrameViewModelCollectionSynchronizer.Synchronize(model.GetItems().Select(item => (object)item)));
                _propertyListener.Attach<ILightDeskWorkspaceModel, IOwsReadOnlyList<IPlaceholderModel>>(model,
                                                                                              property => property.Placeholders,
                                                                                              () => _mediaFrameViewModelCollectionSynchronizer.Synchronize(model.GetItems().Select(item => (object)item)));

                // Each current-element listener passes only its own kind;
                // UpdateCurrentElementByModel then decides whether the selection is cleared or
                // moves to the matching view model.
                _propertyListener.Attach(model, property => property.CurrentMediaFrame, () => UpdateCurrentElementByModel(model.CurrentMediaFrame));
                _propertyListener.Attach(model, property => property.CurrentPlaceholder,
                                               () => UpdateCurrentElementByModel(model.CurrentPlaceholder));

                // A change of the model's maximized frame maps back to a view model in
                // UpdateMaximizedFrame.
                _propertyListener.Attach(model, property => property.MaximizedFrame, UpdateMaximizedFrame);
                _propertyListener.Attach(model, property => property.VisibleSize,
                                              () => UpdateMaximizedFrameOnVisibleSizeChanged(model));

                // Closing the model cancels any open swapping dialog through its Cancel command,
                // which ends in CleanUpSwapping.
                _propertyListener.Attach(model, property => property.IsClosing,
                    () =>
                    {
                        if (SwappingViewModel != null)
                        {
                            SwappingViewModel.Cancel.Execute(null);
                        }
                    });
            }
        }

        /// <summary>
        /// Updates the MaximizedFrame when the VisibleSize has changed
        /// </summary>
        private void UpdateMaximizedFrameOnVisibleSizeChanged(ILightDeskWorkspaceModel model)
        {
            // Only relevant in maximized mode, where the maximized frame is kept exactly the size
            // of the visible area.
            if (MaximizedFrame != null)
            {
                // sets position and size of media frame from LightdeskModel to view model recalculate position and size
                var modelMediaFrame = MaximizedFrame.InnerViewModel.Model;
                // Writing the model's height and width makes the maximized frame follow the new
                // visible size.
                modelMediaFrame.Height = model.VisibleSize.Height;
                modelMediaFrame.Width = model.VisibleSize.Width;

                // The visualization info supplies the region of interest used in the size test
                // below.
                var visInfo = modelMediaFrame.TryGetVisualizationInfo();
                // Fit is applied only when the region of interest is smaller in both directions;
                // for example, with a visible area of 800 by 600, a 400 by 300 region triggers
                // Fit, while a 1000 by 300 region does not.
                if (visInfo.Roi.Width < model.VisibleSize.Width && visInfo.Roi.Height < model.VisibleSize.Height)
                {
                    modelMediaFrame.Adapt(FrameAdaptMode.Fit);
                }
            }
        }

        /// <summary>
        /// Decides whether an element may be closed; for media frames it also updates IsCloseable
        /// and DisabledToolTip as a side effect, so the view shows the reason when closing is
        /// refused.
        /// </summary>
        private bool CanExecuteCloseSpecificFrame(OwsSourceContextUICommandArg<ILightDeskElementViewModel> commandArgument)
        {
            // A placeholder may be closed only while the model still contains it.
            var placeholder = commandArgument.SourceContext as PlaceholderViewModel;
            if (placeholder != null)
            {
                return Model.Placeholders.Contains(placeholder.Model);
            }

            var senderViewModel = commandArgument.SourceContext as ILightDeskMediaFrameViewModel;
            if (senderViewModel == null)
            {
                return true;
            }

            // Asks the model for objections against removing this one frame model.
            var result = Model.CanRemoveQuery(new[] { senderViewModel.InnerViewModel.Model });

            // Without query results the frame keeps its previous IsCloseable value and must still
            // belong to this workspace.
            if (result == null)
            {
                return MediaWorkspaceElementViewModels.Any((lightDeskElementViewModel) => lightDeskElementViewModel == senderViewModel) &&
                       senderViewModel.IsCloseable;
            }

            // We have to compute the result only once
            // but need the result twice
            var results = result as QueryObjection[] ?? result.ToArray();
            // The results are materialized once because they are read twice: here for IsCloseable
            // and below for the first objection.
            senderViewModel.IsCloseable = !results.IsObjected();
            if (senderViewModel.IsCloseable)
            {
                return MediaWorkspaceElementViewModels.Any((lightDeskElementViewModel) => lightDeskElementViewModel == senderViewModel) &&
                       senderViewModel.IsCloseable;
            }

            // When removal is objected to, the first result's description becomes the disabled
            // tooltip; the return value is then false because IsCloseable was just set to false.
            var firstFituation = results.FirstOrDefault();

            senderViewModel.DisabledToolTip = firstFituation?.Description;

            // Membership is checked by reference equality against the current elements.
            return MediaWorkspaceElementViewModels.Any((lightDeskElementViewModel) => (lightDeskElementViewModel == senderViewModel )) &&
                        senderViewModel.IsCloseable;
        }

        private bool CanExecuteOnCurrentElement()
        {
            return CurrentElement != null;
        }

        private bool CanExecuteOnCurrentFrame()
        {
            return CurrentMediaFrame != null;
        }

        private bool CanExecuteResetMaximizedFrame()
        {
            return HasMaximizedFrame;
        }

        private bool CanExecuteToggleCurrentFrameMaximizeCommand()
        {
            // When the maximized frame is the current frame, or both are null, the command means
            // demaximize and is enabled only while a frame is maximized; otherwise it means
            // maximize, which is always allowed.
            return MaximizedFrame == CurrentMediaFrame ?
                CanExecuteResetMaximizedFrame() :
                CanExecuteMaximizeSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
        }

        private bool CanRotateCurrentFrame(double degrees)
        {
            // Only raster-image frames qualify; for any other inner view model, or with no current
            // frame, null is passed to the base rotation helpers.
            return CanRotateFrame(ManipulationManager, CurrentMediaFrame?.InnerViewModel as IMediaFrameRasterImageViewModel,
                                  degrees);
        }

        private void RotateCurrentFrame(double degrees)
        {
            RotateFrame(ManipulationManager, CurrentMediaFrame?.InnerViewModel as IMediaFrameRasterImageViewModel, degrees);
        }

        /// <summary>
        /// Checks whether the images of the frame can be swapped.
        /// </summary>
        /// <returns>True if the images can be swapped, false otherwise.</returns>
        private bool CanSwapImages(IMediaFrameViewModel frame)
        {
            // Uses the full check with the swap flag honoured; the scan model it finds is
            // discarded.
            return CanSwapImages(frame, false, out var scanModel);
        }

        /// <summary>
        /// Checks whether the images of the frame can be swapped.
        /// </summary>
        private bool CanSwapImages(IMediaFrameViewModel frame, bool ignoreIsSwapOngoing, out IScanModel scanModel)
        {
            // SwapImages sets the flag itself before checking, so it passes ignoreIsSwapOngoing =
            // true to avoid rejecting its own swap.
            if (!ignoreIsSwapOngoing && IsSwapOngoing)
            {
                scanModel = null;
                return false;
            }

            // Swapping is refused in maximized mode.
            if (MaximizedFrame != null)
            {
                scanModel = null;
                return false;
            }

            var model = Model;
            // The model is read once into a local so the comparison below uses the same instance;
            // a frame that is not in viewset mode yields no scan model and the check fails.
            scanModel = model?.TryGetViewsetScanModel(frame?.Model);
            var temp = scanModel;

            if (temp == null)
            {
                return false;
            }

            // see if media workspace is open with viewsetscan that is being edited elsewhere
            return !MediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.OfType<ILightDeskWorkspaceModel>()
                                       .Where(lightDesk => !ReferenceEquals(model, lightDesk))
                                       .Any(lightDesk => lightDesk.IsViewsetOpened(temp));
        }

        /// <summary>
        /// Cleans up swapping after cancelation or completion.
        /// </summary>
        /// <param name="disposable">The modal screen disposable that shall be released.</param>
        private void CleanUpSwapping(IDisposable disposable)
        {
            // A read lock is kept on the scan model's Guid while the swapping view model exists;
            // cleanup lowers the lock taken in SwapImages to Read, or releases it, through the
            // Locker.
            if (SwappingViewModel?.ScanModel?.Guid is { } guid)
            {
                // Pattern matching on "is { } guid" skips this step whenever the swapping view
                // model, its scan model or the Guid chain is null.
                Locker.ReduceOrReleaseLocks(new Dictionary<Guid, LockLevel> { { guid, LockLevel.Read } });
            }

            SwappingViewModel = null;

            // The modal screen disposable, when given, releases the user input lock taken for the
            // swapping view.
            disposable?.Dispose();

            if (Model != null)
            {
                Model.IsOverlayInUse = false;
            }

            // The swap flag is cleared last, under its lock, so a new swap cannot start before the
            // overlay and locks are released.
            lock (IsSwapOngoingLock)
            {
                IsSwapOngoing = false;
            }
        }

        /// <summary>
        /// Closes the current disposable.
        /// </summary>
        /// <param name="previousTask">The previous task.</param>
        /// <param name="disposable">The disposable.</param>
        private void CloseCurrentDisposable(Task previousTask, IDisposable disposable)
        {
            // Runs after ShowSwappingView; only a canceled or faulted continuation needs cleanup
            // here, because ShowSwappingView already cleans up when the first task fails.
            if (previousTask.IsCanceled || previousTask.IsFaulted)
            {
                CleanUpSwapping(null);
            }

            // The progress lock from SwapImages is released in every case, whether or not the
            // swapping view opened.
            disposable?.Dispose();
        }

        /// <summary>
        /// Maps a model object to its element view model: frame models get an outer light-desk view
        /// model wrapping an inner view model from MediaFrameViewModelFactory, placeholder models
        /// get a placeholder view model, and anything else throws.
        /// </summary>
        private ILightDeskElementViewModel ElementViewModelConstructFunc(object model)
        {
            if (model is IMediaFrameModel frame)
            {
                var innerViewModel = MediaFrameViewModelFactory.CreateViewModel(frame);
                var result = OuterMediaFrameViewModelFactory.Invoke();
                result.InnerViewModel = innerViewModel;

                // A blank title is replaced by the creation timestamp in the current culture,
                // prefixed with the frame type's text for volume media.
                if (string.IsNullOrWhiteSpace(innerViewModel.Title))
                {
                    if (innerViewModel.Model.MediaRoot is VolumeModel)
                    {
                        innerViewModel.Title = innerViewModel.Model.GetMFType().ToTextResource() + " " +
                                  frame.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        innerViewModel.Title = frame.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentCulture);
                    }
                }

                // Every frame gets a zoom interactor with ZoomPriority as its priority.
                innerViewModel.AddInteractor(frameModel => new InteractorZoom(new PriorityInfo(ZoomPriority), frameModel, null));

                return result;
            }

            // The placeholder check matches the concrete PlaceholderModel type, while frames match
            // on the IMediaFrameModel interface.
            if (model is PlaceholderModel placeholder)
            {
                var placeholderViewModel = PlaceholderViewModelFactory.Invoke();
                placeholderViewModel.Model = placeholder;
                return placeholderViewModel;
            }

            // The message includes the runtime type; a null model would fail on GetType() instead.
            throw new OwsInvalidTypeException("Type of Model is not recognized:" + model.GetType());
        }

        private void ExecuteCloseSpecificFrame(OwsSourceContextUICommandArg<ILightDeskElementViewModel> commandArgument)
        {
            // Demaximizing first also restores the scroll position saved when the frame was
            // maximized.
            if (MaximizedFrame != null)
            {
                ExecuteResetMaximizedFrame();
            }

            // Placeholders are removed and the method returns, so the frame branch below never
            // runs for them.
            var placeholder = commandArgument.SourceContext as PlaceholderViewModel;
            if (placeholder != null)
            {
                Model.Remove(new[] { placeholder.Model });
                return;
            }

            // Source contexts of any other type are ignored.
            var lightDeskMediaFrameViewModel = commandArgument.SourceContext as ILightDeskMediaFrameViewModel;
            if (lightDeskMediaFrameViewModel != null)
            {
                Model.Remove(lightDeskMediaFrameViewModel.InnerViewModel.Model.AsArray());
            }
        }

        /// <summary>
        /// Scales the current element through the model: frames via ScaleFrame, placeholders via
        /// ScalePlaceholder; with no current element nothing happens.
        /// </summary>
        private void ExecuteCurrentElementScale(double param)
        {
            var element = CurrentElement;
            var frame = element as ILightDeskMediaFrameViewModel;
            if (frame != null)
            {
                Model.ScaleFrame(frame.InnerViewModel.Model, param);
                return;
            }

            var placeholder = element as PlaceholderViewModel;
            if (placeholder != null)
            {
                Model.ScalePlaceholder(placeholder.Model, param);
            }
        }

        /// <summary>
        /// Selects the frame, remembers the scroll position, asks the model to maximize it and
        /// places the frame's model at the current scroll offsets.
        /// </summary>
        private void ExecuteMaximizeSpecificFrame(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            var senderViewModel = commandArgument.SourceContext;
            if (senderViewModel == null)
            {
                return;
            }

            // Frames that are not elements of this workspace are ignored.
            if (!MediaWorkspaceElementViewModels.Contains(senderViewModel))
            {
                return;
            }

            // Selecting first makes the maximized frame the current frame, which the toggle
            // command relies on when comparing MaximizedFrame with CurrentMediaFrame.
            CurrentElement = senderViewModel;
            // The saved point is restored by ExecuteResetMaximizedFrame.
            _scrollPositionBeforeMaximize = new Point(_horizontalScrollOffset, _verticalScrollOffset);

            Model.MaximizeFrame(senderViewModel.InnerViewModel.Model);

            // Moving the frame's model to the scroll offsets puts the maximized frame at the
            // visible area's top-left corner; for example, offsets 300 and 150 give X = 300 and Y
            // = 150.
            var model = senderViewModel.InnerViewModel?.Model;
            if (model != null)
            {
                model.X = HorizontalScrollOffset;
                model.Y = VerticalScrollOffset;
            }
        }

        /// <summary>
        /// Ends maximized mode and scrolls back to where the user was before maximizing.
        /// </summary>
        private void ExecuteResetMaximizedFrame()
        {
            // Passing null to the model clears its maximized frame; the MaximizedFrame listener
            // then updates this view model through UpdateMaximizedFrame.
            Model.MaximizeFrame(null);

            // Set XY-Values
            HorizontalScrollOffset = _scrollPositionBeforeMaximize.X;
            VerticalScrollOffset = _scrollPositionBeforeMaximize.Y;
        }

        /// <summary>
        /// The same comparison as CanExecuteToggleCurrentFrameMaximizeCommand decides between
        /// demaximize and maximize.
        /// </summary>
        private void ExecuteToggleCurrentFrameMaximizeCommand()
        {
            // When both are null the reset check fails and nothing happens.
            if (MaximizedFrame == CurrentMediaFrame)
            {
                if (CanExecuteResetMaximizedFrame())
                {
                    ExecuteResetMaximizedFrame();
                }
            }
            else
            {
                ExecuteMaximizeSpecificFrame(
                    new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
            }
        }

        /// <summary>
        /// For media frames the error is logged, shown to the user with the media name, its
        /// category and the exception message, and the frame is taken out of the model; other
        /// models are only logged.
        /// </summary>
        private void OnElementViewModelConstructException(object model, Exception exception)
        {
            var frame = model as IMediaFrameModel;
            // Message: "Unable to display the selected frame(s): <information about the frame> caused the following error: <exception message>"
            if (frame != null)
            {
                Logger.Error($"Exception building view model for {frame.Guid}", exception);
                EventAggregator.GetEvent<ConfirmMessageEvent>()
                    .Publish(
                        new ConfirmMessage(string.Format(CultureInfo.InvariantCulture,
                                                         Evvovik.MediaDisplay.Resources.Properties.Resources.ErrDisplayingMedia,
                                                         frame.MediaRoot.Name, frame.MediaRoot.MediaDescriptor.Category,
                                                         exception.Message)));
                // Removing the frame keeps a model item without a view model from staying in the
                // workspace.
                Model.Remove(new[] { frame });
            }
            else
            {
                Logger.Error($"Exception building view model for {model}", exception);
            }
        }

        /// <summary>
        /// Moves the selection to the next element in collection order, wrapping to the first; in
        /// maximized mode it demaximizes, skips placeholders and maximizes the newly selected
        /// frame.
        /// </summary>
        private void OnNextFrame()
        {
            // The mode is captured before demaximizing, because the reset clears
            // HasMaximizedFrame.
            var isInMaximizedMode = HasMaximizedFrame;
            if (isInMaximizedMode)
            {
                ExecuteResetMaximizedFrame();
            }

            // A snapshot keeps the iteration stable while CurrentElement changes.
            var items = MediaWorkspaceElementViewModels.ToList();
            // Worked example: with items [frame A, placeholder P, frame B], A current and a
            // maximized frame, the first pass selects P, which is a placeholder, so a second pass
            // selects B; from B the index is the last one and the selection wraps to A.
            do
            {
                var currentIndex = items.IndexOf(CurrentElement);
                // An unselected element (index -1) or the last element restarts at the first item;
                // an empty list sets null, which ends the loop.
                if (currentIndex < 0 || items.Count - 1 == currentIndex)
                {
                    CurrentElement = items.FirstOrDefault();
                }
                else
                {
                    CurrentElement = items[currentIndex + 1];
                }
            } while (isInMaximizedMode && CurrentElement is PlaceholderViewModel);
            
            // Re-maximizing uses the newly selected frame; its scroll position is saved again in
            // ExecuteMaximizeSpecificFrame.
            if(isInMaximizedMode)
            {
                ExecuteMaximizeSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
            }
        }

        /// <summary>
        /// In maximized mode only the maximized frame is printed; otherwise the whole workspace
        /// model is printed.
        /// </summary>
        private void OnPrintFrame()
        {
            if (Model.MaximizedFrame != null)
            {
                PrintWorkflow.Start(Model.MaximizedFrame);
            }
            else
            {
                PrintWorkflow.Start(Model);
            }
        }

        /// <summary>
        /// Performs the swapping task chain.
        /// </summary>
        /// <param name="frame">The frame for which the images are supposed to be swapped.</param>
        /// <param name="scanModel">The scan model.</param>
        /// <param name="userInputDisposable">The user input disposable.</param>
        private void PerformSwappingTaskChain(IMediaFrameViewModel frame, IScanModel scanModel, IDisposable userInputDisposable)
        {
            // The media root's Guid identifies the swapped media for the swapping view model; the
            // chain is null-safe and falls back when any part is missing.
            var swappingGuid = frame?.Model?.MediaRoot?.Guid ?? Guid.Empty;

            // The swapping view model is constructed on a task, with CleanUpSwapping as its
            // completion callback and a callback that forwards viewset changes to
            // ViewsetChangedBroker.
            var task = new Task(
                () =>
                {
                    SwappingViewModel = new SwappingViewModel(
                        CleanUpSwapping,
                        viewsetChangedPayload =>
                        {
                            ViewsetChangedBroker.Signal(viewsetChangedPayload);
                        },
                        UserInputController,
                        LoggerService,
                        ViewsetRepository,
                        ViewboxRenderStrategy,
                        ViewsetMutationService,
                        scanModel,
                        swappingGuid,
                        DispatcherContext);
                });

            // The chain runs in order: create the view model, then open the swapping view through
            // ShowSwappingView, then release the progress lock in CloseCurrentDisposable.
            task.ContinueWith(ShowSwappingView)
               .ContinueWith(
                    (task2) => 
                    {
                        CloseCurrentDisposable(task2, userInputDisposable);
                    });

            // The continuations are registered before Start, so none of them can miss the task's
            // completion.
            task.Start();
        }

        /// <summary>
        /// Updates the current element by model. Needed because the models are not connected to the view
        /// models
        /// </summary>
        /// <param name="current">The current media frame model.</param>
        private void UpdateCurrentElementByModel(IIdentifyable current)
        {
            // Called from the model listeners with the model's new current frame or placeholder;
            // it maps that model back to its view model and makes it the current element.
            var model = Model;
            var list = MediaWorkspaceElementViewModels.ToList();

            // Renumbering first keeps the max + 1 step in PerformUpdateCurrentElementByModel from
            // growing over time.
            UpdateZIndices(list);
            // The selection is cleared only when the model has neither a current frame nor a
            // current placeholder; a null from one listener while the other kind is still set
            // keeps the selection.
            if ((current == null) && (model?.CurrentMediaFrame == null))
            {
                if (model?.CurrentPlaceholder == null)
                {
                    PerformUpdateCurrentElementByModel(null);
                }
            }

            // Frames match through their inner view model's model, placeholders through their own
            // model; with a null current the predicate rejects everything.
            var iLightDeskElementViewModel = list.FirstOrDefault(viewModel =>
                          {
                              if (current == null)
                              {
                                  return false;
                              }

                              return viewModel is ILightDeskMediaFrameViewModel lightDeskMediaFrameViewModel &&
                                     lightDeskMediaFrameViewModel.InnerViewModel.Model == current ||
                                     viewModel is PlaceholderViewModel placeholderViewModel &&
                                     placeholderViewModel.Model == current;

                          });
            // Without a match, for instance when the element collection has not yet been
            // synchronized, the selection is left unchanged.
            if (iLightDeskElementViewModel != null)
            {
                PerformUpdateCurrentElementByModel(iLightDeskElementViewModel);
            }
        }

        /// <summary>Updates <see cref="MaximizedFrame"/> by the model.</summary>
        private void UpdateMaximizedFrame()
        {
            // Derives MaximizedFrame from the model: no maximized model clears it, a different
            // model selects the element view model wrapping that model.
            var maximizedModel = Model?.MaximizedFrame;
            if (maximizedModel == null)
            {
                // Before clearing, the property listener is detached from the previous maximized
                // frame's inner view model.
                MaximizedFrame?.InvokeOnInstanceIfNotNull(item => _propertyListener.Detach(item.InnerViewModel));
                MaximizedFrame = null;
            }
            else if (MaximizedFrame == null || maximizedModel != MaximizedFrame?.InnerViewModel?.Model)
            {
                // If no element wraps the maximized model, FirstOrDefault yields null and the view
                // model shows no maximized frame.
                MaximizedFrame =
                    MediaWorkspaceElementViewModels.ToList()
                                              .OfType<ILightDeskMediaFrameViewModel>()
                                              .FirstOrDefault(
                                                   item => item?.InnerViewModel?.Model == maximizedModel);
            }
        }

        /// <summary>
        /// Performs the actual update of the <see cref="CurrentElement"/>.
        /// </summary>
        /// <param name="current">the new current elelement</param>
        private void PerformUpdateCurrentElementByModel(ILightDeskElementViewModel current)
        {
            // Applies a selection that came from the model; unlike the CurrentElement setter it
            // does not write CurrentMediaFrame or CurrentPlaceholder back to the model.
            var isChanged = false;
            lock (CurrentElementViewModelLock)
            {
                if (current != _currentElementViewModel)
                {
                    _currentElementViewModel = current;
                    isChanged = true;
                }
            }

            if (!isChanged)
            {
                return;
            }

            // The notification is raised outside the lock, and only when the element really
            // changed.
            RaisePropertyChanged(() => CurrentElement);
            // The new current element is placed one above the highest index so it is drawn on top.
            UpdateCurrentElementZIndex(current, MediaWorkspaceElementViewModels.ToList());
        }

        /// <summary>
        /// Renumbers the z-indices of (all) loaded elements in their current order.
        /// </summary>
        private void RearrangeZIndices()
        {
            // Worked example: indices 4, 4 and 7 become 1, 2 and 3; OrderBy is stable, so equal
            // indices keep their collection order.
            var count = 0;
            // A snapshot lets the elements be renumbered while the collection is enumerated.
            foreach (var item in MediaWorkspaceElementViewModels.ToList().OrderBy(item => item.ZIndex))
            {
                item.ZIndex = ++count;
            }
        }

        /// <summary>
        /// Serves as the view factory for UserInputController.Lock; the modal screen disposable is
        /// handed to the swapping view model so closing the swap can release the input lock.
        /// </summary>
        private object CreateSwappingView(IDisposable modalScreenDisposal)
        {
            var swappingViewModel = SwappingViewModel;
            if (swappingViewModel != null)
            {
                swappingViewModel.Disposable = modalScreenDisposal;
            }

            // The view is built even when SwappingViewModel is null, in which case it receives
            // null.
            return new SwappingView(swappingViewModel);
        }

        /// <summary>
        /// Shows the swapping view.
        /// </summary>
        /// <param name="previousTask">The previous task.</param>
        private void ShowSwappingView(Task previousTask)
        {
            // If creating the swapping view model failed or was canceled, cleanup runs and no view
            // is shown.
            if (previousTask.IsCanceled || previousTask.IsFaulted)
            {
                CleanUpSwapping(null);
                return;
            }

            // The swapping view is created on the dispatcher's thread; the lock call receives
            // CreateSwappingView as the factory for its modal content.
            DispatcherContext.BeginInvoke(
                () =>
                {
                    UserInputController.Lock(CreateSwappingView, true, false);
                });
        }

        /// <summary>
        /// Starts an image swap for the frame's viewset scan: it claims the swap flag, rechecks the
        /// preconditions, marks the overlay in use, locks user input with progress, takes an
        /// operational lock on the scan and starts the task chain. Each failure path undoes these
        /// steps.
        /// </summary>
        private void SwapImages(IMediaFrameViewModel frame)
        {
            // Checking and setting the flag under one lock allows only one swap to start even when
            // requests overlap.
            lock (IsSwapOngoingLock)
            {
                if (IsSwapOngoing)
                {
                    return;
                }

                IsSwapOngoing = true;
            }

            // The flag is already set by this call, so the check ignores it; on failure the flag
            // is reset because nothing else would clear it.
            if (!CanSwapImages(frame, true, out var scanModel))
            {
                lock (IsSwapOngoingLock)
                {
                    IsSwapOngoing = false;
                }

                return;
            }

            try
            {
                // The overlay flag stays set until CleanUpSwapping clears it.
                Model.IsOverlayInUse = true;

                // The progress lock is released by CloseCurrentDisposable once the swapping view
                // has been requested, or by the catch below if starting fails.
                var userInputDisposable = UserInputController.LockWithProgress();
                try
                {
                    // The scan is locked at Operational level for the duration of the swap;
                    // CleanUpSwapping lowers it to Read or releases it.
                    Locker.AcquireOrEscalateLocks(new Dictionary<Guid, LockLevel>
                    {
                        { scanModel.Guid, LockLevel.Operational }
                    });

                    // Returns right after starting the task, so later failures are handled by the
                    // task chain, not by the catch clauses here.
                    PerformSwappingTaskChain(frame, scanModel, userInputDisposable);
                }
                catch
                {
                    // The progress lock is released before the exception moves on to the outer
                    // handlers.
                    userInputDisposable.Dispose();
                    throw;
                }
            }
            catch (LockException e)
            {
                // A lock conflict is reported to the user with the validation state and blocking
                // lock information instead of being rethrown.
                CleanUpSwapping(null);
                Logger.Warn($"An exception occurred upon execution of the method {nameof(SwapImages)}.", e);
                ConfirmMessageController.Show(
                    new ConfirmMessage(
                        LockerDefinitions.CreateLockFailedMessage(e.LockerValidationState, scanModel, e.BlockingLockInfos),
                        VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle,
                        false));
            }
            catch (Exception e)
            {
                // Any other failure is logged after cleanup and rethrown to the caller.
                CleanUpSwapping(null);
                Logger.Error("While creating and loading the swapping interface, an exception occurred. See exception for details.", e);
                throw;
            }
        }

        /// <summary>
        /// Runs an add operation on the model and turns known failures into log entries and user
        /// messages; catch clauses are tested top to bottom, so the specific cases are handled
        /// before the general OwsBaseException, and other exceptions propagate.
        /// </summary>
        private void TryDoAdd(Action addAction)
        {
            try
            {
                addAction();
            }
            catch (OwsInsufficientMemoryException e)
            {
                // Insufficient memory is logged as a warning and reported with a dedicated
                // message.
                Logger.Warn("Not enough memory available to display the selected media item(s).", e);
                EventAggregator.GetEvent<ConfirmMessageEvent>()
                    .Publish(new NotEnoughMemoryToOpenMediaMessage());
            }
            catch (LockException e)
            {
                // A lock failure is only logged; no message is shown here.
                Logger.Warn("Could not lock media.", e);
            }
            catch (OwsBaseException e)
            {
                // Any other OwsBaseException is shown to the user with its message inserted into
                // the resource text.
                Logger.Error("Couldn't construct media frames for media base models.", e);
                EventAggregator.GetEvent<ConfirmMessageEvent>()
                               .Publish(
                                    new ConfirmMessage(
                                        string.Format(
                                            VelnoLin.Resources.Properties.BasicResources.CouldNotAddMediaToWorkspace,
                                            e.Message)));
            }
        }
    }
}
