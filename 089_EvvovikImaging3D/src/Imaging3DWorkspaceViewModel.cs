namespace Evvovik.Imaging3D
{
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Common.Contracts.Commands;
    using System.Collections.Generic;
    using VelnoLin.Presentation.Common.Contracts.ContextMenu;
    using System.Windows;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Presentation.Model.Contracts;
    using Evvovik.Imaging3D.Resources.Properties;
    using System.Windows.Input;
    using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
    using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Tools.Types;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using Contracts;
    using Evvovik.Imaging3D.Layouts;
    using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
    using VelnoLin.Presentation.Model.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
    using VelnoLin.Resources.Properties;
    using System;
    using System.Linq;
    using System.Threading;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Infrastructure.Core.Exceptions;

    /// <summary>
    /// Viewmodel implementation - Represents a 3D workspace in sidexis4 containing information, viewmodels and
    /// functionality regarding maximizing frames, moving media(frames) between workspaces/folders,
    /// annotation-related and layout-related functionality.
    /// </summary>
    /// <seealso cref="Evvovik.Sidexis.Presentation.Common.MediaWorkspace.SidexisMediaWorkspaceViewModelBase{T}" />
    /// <seealso cref="Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D.IImaging3DWorkspace" />
    /// <seealso cref="Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace.IMaximizableFrameHost" />
    public partial class Imaging3DWorkspaceViewModel : SidexisMediaWorkspaceViewModelBase<IImaging3DWorkspace>, IDataTarget<IMediaSummaryContainer>
    {
        #region fields

        private readonly object _lockObject;
        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;
        private readonly Imaging3DLayoutViewModelFactory _imaging3DLayoutViewModelFactory;
        private readonly ILogger _logger;
        private readonly IOwsEventAggregator _eventAggregator;
        private IImaging3DLayoutViewModel _layout;
        private readonly IMoveMediaWorkflow _mediaMover;
        private readonly IOwsUICommand _maximizeCurrentFrameCommand;
        private readonly IOwsUICommand _toggleMaximizeCurrentFrameCommand;
        private readonly IOwsUICommand _demaximizeCurrentFrameCommand;
        private readonly IOwsUICommand _printCurrentFrameCommand;
        private readonly IOwsUICommand _stepToPreviousFrameCommand;
        private readonly IOwsUICommand _stepToNextFrameCommand;
        private readonly ICommand _removeSelectedMeasurementCommand;

        #endregion

        #region construction and finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="Imaging3DWorkspaceViewModel"/> class.
        /// </summary>
        /// <param name="baseDiArgs">The base di arguments.</param>
        /// <param name="imaging3DLayoutViewModelFactory">The 3D layout view model factory.</param>
        /// <param name="mediaMover">The media mover.</param>
        /// <param name="notifyPropertyChangedTalkThroughListener">The background listener, which invocation will be marshalled in the UI thread.</param>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public Imaging3DWorkspaceViewModel(SidexisMediaWorkspaceViewModelBaseDIArgs baseDiArgs, Imaging3DLayoutViewModelFactory imaging3DLayoutViewModelFactory, IMoveMediaWorkflow mediaMover, INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener, ILoggerService loggerService, IOwsEventAggregator eventAggregator)
            : base(baseDiArgs)
        {
            // The lock object guards layout view model replacement in CreateLayoutViewModels.
            _lockObject = new object();
            _propertyListener = notifyPropertyChangedTalkThroughListener;
            _logger = loggerService.GetLogger(GetType());
            _imaging3DLayoutViewModelFactory = imaging3DLayoutViewModelFactory;
            _eventAggregator = eventAggregator;
            _mediaMover = mediaMover;

            // Registered in the constructor so that every frame the factory creates later gets the
            // move-media context menu.
            MediaFrameViewModelFactory.RegisterOnCreated(CreateContextMenuForFrame);
            // The layout factory shares this frame factory, so frames built for layouts also
            // receive the registered callbacks.
            _imaging3DLayoutViewModelFactory.ViewModelFactory = this.MediaFrameViewModelFactory;

            _maximizeCurrentFrameCommand = new OwsUICommand(RequestMaximizeFrame, () => true);
            _toggleMaximizeCurrentFrameCommand = new OwsUICommand(ExecuteToggleCurrentFrameMaximizeCommand, () => true);
            _demaximizeCurrentFrameCommand = new OwsUICommand(RequestDemaximizeFrame, CanExecuteDemaximizeCurrentFrame);
            _removeSelectedMeasurementCommand = new OwsUICommand<OwsSourceContextUICommandArg<SidexisMediaWorkspaceViewModelBase<IImaging3DWorkspace>>>(ExecuteRemoveMeasurement, CanExecuteRemoveMeasurement);
            // The print and step commands have no can-execute condition and are always enabled.
            _printCurrentFrameCommand = new OwsUICommand(OnPrintFrame);
            _stepToPreviousFrameCommand = new OwsUICommand(OnPreviousFrame);
            _stepToNextFrameCommand = new OwsUICommand(OnNextFrame);

            // Only inspectable volume panoramas get this additional context menu.
            MediaFrameViewModelFactory.RegisterOnCreated<IInspectableMediaFrameVolPanoramaViewModel>(CreateContextMenuForInspectablePanorama);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the current media frame.
        /// </summary>
        /// <value>
        /// The current media frame.
        /// </value>
        public IMediaFrameViewModelVolProjection CurrentMediaFrame
        {
            get
            {
                return this.Layout?.CurrentMediaFrame;
            }

            // The setter ignores the assigned value and always takes the frame from Layout. It
            // therefore requires Layout to be non-null, and does nothing while Layout.CurrentMediaFrame is null.
            private set
            {
                // When the layout has no current frame or the model already points at the layout's
                // frame, this returns early. That way annotation selection is not cleared and no
                // change notification is raised for a no-op.
                if (this.Layout.CurrentMediaFrame == null || this.Model.CurrentMediaFrame == this.Layout.CurrentMediaFrame.Model)
                {
                    return;
                }

                // Deselects the annotations on every frame in the workspace, not just the outgoing
                // one, before the current frame changes.
                this.Model.MediaFrames.Select(mediaFrame => mediaFrame.Annotations).ForEach(annotationList => annotationList.ForEach(annotation => annotation.IsSelected = false));

                this.Model.CurrentMediaFrame = this.Layout.CurrentMediaFrame.Model;
                RaisePropertyChanged(nameof(this.CurrentMediaFrame));
            }
        }

        /// <summary>
        /// Gets the command used to maximize <see cref="CurrentMediaFrame"/>.
        /// </summary>
        public IOwsUICommand CurrentFrameMaximizeCommand => _maximizeCurrentFrameCommand;

        /// <summary>
        /// Gets the command used to toggle maximize <see cref="CurrentMediaFrame"/>.
        /// </summary>
        public IOwsUICommand CurrentFrameToggleMaximizeCommand => _toggleMaximizeCurrentFrameCommand;

        /// <summary>
        /// Gets the command used to reset maximized <see cref="CurrentMediaFrame"/>.
        /// </summary>
        public IOwsUICommand ResetMaximizedFrameCommand => _demaximizeCurrentFrameCommand;

        /// <summary>
        /// Gets the command used to print the <see cref="CurrentMediaFrame"/>.
        /// </summary>
        public IOwsUICommand PrintFrameCommand => _printCurrentFrameCommand;

        /// <summary>
        /// Gets the command used to step to the previous <see cref="CurrentMediaFrame"/>.
        /// </summary>
        public IOwsUICommand PreviousFrameCommand => _stepToPreviousFrameCommand;

        /// <summary>
        /// Gets the command used to step to the next <see cref="CurrentMediaFrame"/>.
        /// </summary>
        public IOwsUICommand NextFrameCommand => _stepToNextFrameCommand;

        /// <summary>
        /// Gets the command used to remove the selected measurement.
        /// </summary>
        public ICommand RemoveSelectedMeasurementCommand => _removeSelectedMeasurementCommand;

        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <value>
        /// The layout.
        /// </value>
        public IImaging3DLayoutViewModel Layout
        {
            get { return _layout; }
            private set { CompareSetRaiseProperty(ref _layout, value, () => Layout); }
        }

        /// <summary>
        /// Gets a value indicating whether annotations are hidden
        /// </summary>
        public bool IsAnnotationHidden => this.Model.IsAnnotationHidden;

        #endregion

        #region invocation

        /// <summary>
        /// When overridden in a derived class, is called when the Model changed.
        /// </summary>
        /// <param name="oldModel">The old model.</param>
        /// <param name="newModel">The new model.</param>
        protected override void ModelChanged(IImaging3DWorkspace oldModel, IImaging3DWorkspace newModel)
        {
            base.ModelChanged(oldModel, newModel);

            // Detaching the old workspace before attaching the new one keeps the previous model's
            // property changes from driving this view model.
            this.DetachFromModel(oldModel);
            this.AttachToModel(newModel);

            // A layout view model is built here only for the first model that brings a layout.
            // Later layout replacements arrive through the Layout listener attached in
            // AttachToModel.
            if (ReferenceEquals(oldModel, newModel) || newModel?.Layout == null || this.Layout != null)
            {
                _logger.Error("ModelChanged: model state invalid for creation of layout viewmodels");
                return;
            }

            CreateLayoutViewModels(newModel.Layout);
        }

        /// <summary>
        /// Disposes the VM by cleaning up any resources owned by the VM.
        /// </summary>
        /// <param name="isDisposing">True to dispose additional child typically referenced allocated unsafe resources.</param>
        protected override void Dispose(bool isDisposing)
        {
            // Listener attachments are released before base disposal, so no model or layout
            // notification reaches this instance while it is being torn down.
            _propertyListener.DetachAll();
            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Demaximizes the maximized frame in our <see cref="Imaging3DWorkspaceModel"/> instance.
        /// </summary>
        /// <remarks>
        /// The demaximized frame will be the maximized frame at the time of the method call.
        /// </remarks>
        private void RequestDemaximizeFrame()
        {
            this.Model.DemaximizeFrame();
        }

        /// <summary>
        /// Maximizes the <see cref="CurrentMediaFrame"/> media frame in our <see cref="Imaging3DWorkspaceModel" /> instance.
        /// </summary>
        /// <remarks>
        /// The maximized frame will be the <see cref="CurrentMediaFrame"/> media frame at the time of the method call, no matter
        /// whether it's "maximizable" or not.
        /// </remarks>
        private void RequestMaximizeFrame()
        {
            // Does nothing without a current frame.
            if (this.CurrentMediaFrame == null)
            {
                return;
            }

            this.Model.MaximizeFrame(this.CurrentMediaFrame.Model);
        }

        /// <summary>
        /// Executes the toggle command to maximize <see cref="CurrentMediaFrame"/> if it's not maximized or
        /// to demaximize it, if it's already maximized.
        /// </summary>
        private void ExecuteToggleCurrentFrameMaximizeCommand()
        {
            // Does nothing without a current frame.
            if (this.CurrentMediaFrame == null)
            {
                return;
            }

            // Compares model frames rather than view models, so the toggle follows the model's
            // maximized state.
            if (this.Model.MaximizedFrame == this.CurrentMediaFrame.Model)
            {
                this.RequestDemaximizeFrame();
            }
            else
            {
                this.RequestMaximizeFrame();
            }
        }

        /// <summary>
        /// Called if <see cref="Imaging3DWorkspaceViewModel.PreviousFrameCommand"/> is invoked.
        /// </summary>
        private void OnPreviousFrame()
        {
            this.Layout.CurrentMediaFrame = this.GetPreviousFrame();
        }

        /// <summary>
        /// Called if <see cref="Imaging3DWorkspaceViewModel.NextFrameCommand"/> is invoked.
        /// </summary>
        private void OnNextFrame()
        {
            Layout.CurrentMediaFrame = GetNextFrame();
        }

        /// <summary>
        /// Gets the media frame that's supposed to be set as <see cref="CurrentMediaFrame"/> if <see cref="Imaging3DWorkspaceViewModel.PreviousFrameCommand" />
        /// is invoked.
        /// </summary>
        /// <returns><see cref="IMediaFrameViewModelVolProjection"/></returns>
        private IMediaFrameViewModelVolProjection GetPreviousFrame()
        {
            int index;
            List<IMediaFrameViewModelVolProjection> mediaFrames;

            // With no current frame, stepping back starts at the last frame. LINQ Last() throws
            // InvalidOperationException if the layout has no frames, so at least one frame is
            // required here.
            if (this.CurrentMediaFrame is null)
            {
                return this.Layout.MediaFrames.Last();
            }

            // Finds the current frame's 1-based position: the loop increments before comparing, so
            // index ends one past the matched frame's 0-based index.
            mediaFrames = this.Layout.MediaFrames.ToList();

            index = 0;
            foreach (IMediaFrameViewModelVolProjection mediaFrame in mediaFrames)
            {
                ++index;

                if (mediaFrame == this.CurrentMediaFrame)
                {
                    break;
                }
            }

            // Wraps around. With 4 frames and the first one current, index is 1, so the result is
            // index 3, the last frame. With the third one current, index is 3, and 3 - 2 = 1
            // selects the second frame.
            if (index <= 1)
            {
                index = mediaFrames.Count - 1;
            }
            else
            {
                index -= 2;
            }

            return this.Layout.MediaFrames.ElementAt(index);
        }

        /// <summary>
        /// Gets the media frame that's supposed to be set as <see cref="CurrentMediaFrame"/> if <see cref="Imaging3DWorkspaceViewModel.NextFrameCommand" />
        /// is invoked.
        /// </summary>
        /// <returns><see cref="IMediaFrameViewModelVolProjection"/></returns>
        private IMediaFrameViewModelVolProjection GetNextFrame()
        {
            int index;
            List<IMediaFrameViewModelVolProjection> mediaFrames;

            // With no current frame, stepping forward starts at the first frame. LINQ First()
            // throws on an empty layout, so at least one frame is required.
            if (this.CurrentMediaFrame is null)
            {
                return this.Layout.MediaFrames.First();
            }

            // After the loop, index holds the matched frame's 1-based position, which is also the
            // 0-based index of the following frame.
            mediaFrames = this.Layout.MediaFrames.ToList();

            index = 0;
            foreach (IMediaFrameViewModelVolProjection mediaFrame in mediaFrames)
            {
                ++index;

                if (mediaFrame == this.CurrentMediaFrame)
                {
                    break;
                }
            }

            // Wraps around. With 4 frames and the second one current, index is 2 and the third
            // frame is returned. With the last one current, index is 4, which is at least Count,
            // so the first frame is returned.
            if (index >= mediaFrames.Count)
            {
                index = 0;
            }

            return this.Layout.MediaFrames.ElementAt(index);
        }

        /// <summary>
        /// Called if <see cref="Imaging3DWorkspaceViewModel.PrintFrameCommand"/> is invoked.
        /// </summary>
        private void OnPrintFrame()
        {
            // With a frame maximized, only that frame is printed. Otherwise the whole workspace is
            // printed.
            if (this.Model.MaximizedFrame != null)
                this.PrintWorkflow.Start(this.Model.MaximizedFrame);
            else
                this.PrintWorkflow.Start(this.Model);
        }

        /// <summary>
        /// Called by <see cref="UpdateMaximizedFrame"/> if the workspace has a maximized frame.
        /// </summary>
        private void ExecuteMaximizeSpecificFrame()
        {
            this.Layout.RequestMaximizeView();
        }

        /// <summary>
        /// Called by <see cref="UpdateMaximizedFrame"/> if the workspace has no maximized frame.
        /// </summary>
        private void ExecuteResetMaximizedFrame()
        {
            this.Layout.RequestResetMaximizeView();
        }
        #endregion

        #region IDataTarget

        /// <summary>
        /// Adds the given items.
        /// </summary>
        /// <param name="items">The items to add.</param>
        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            try
            {
                this.Model.Add(items);
            }
            catch (OwsInsufficientMemoryException ex)
            {
                // Low memory is logged and also reported to the user as a confirm message.
                this.Logger.Warn("Not enough memory available to display the selected media item(s).", ex);
                this._eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new NotEnoughMemoryToOpenMediaMessage());
            }
            catch (VelnoLin.Business.Model.Contracts.Locking.LockException ex)
            {
                // A lock failure is only logged, and no message is shown.
                this.Logger.Warn("Could not lock media.", ex);
            }
            catch (OwsBaseException ex)
            {
                this.Logger.ErrorFormat("Couldn't construct media frames for media base models: {0}.", ex);
                // The exception text is formatted into the localized resource string shown to the
                // user.
                this._eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(string.Format(BasicResources.CouldNotAddMediaToWorkspace, ex.Message), null, false));
            }
        }

        /// <summary>
        /// Returns information about whether the given items can be added or not.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns>Whether the given items can be added or not.</returns>
        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return Model.CanAdd(items);
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the model's current media frame is the same media frame as the maximized frame.
        /// </summary>
        /// <returns>True, if the media frame is the same.</returns>
        private bool CanExecuteDemaximizeCurrentFrame()
        {
            // Demaximizing is enabled only when the model's current frame is the maximized one. It
            // is also enabled when both are null.
            return this.Model.CurrentMediaFrame == this.Model.MaximizedFrame;
        }

        private void CreateContextMenuForFrame(IMediaFrameViewModel frame)
        {
            CreateMoveMediaContextMenu(_mediaMover, frame);
        }

        private void AttachToModel(IImaging3DWorkspace model)
        {
            if (model == null)
                return;

            // Pass-through re-raises the model's change notifications on this view model, so
            // bindings to IsAnnotationHidden, which reads the model, stay updated.
            _propertyListener.AttachPassThrough(model, workspace => workspace.IsAnnotationHidden, this);

            _propertyListener.AttachPassThrough(model, workspace => workspace.MediaFrames, this);
            _propertyListener.Attach(model, workspace => workspace.MaximizedFrame, UpdateMaximizedFrame);
            // A replaced layout on the model rebuilds the layout view models. The lambda reads
            // model.Layout at the time the change fires.
            _propertyListener.Attach(model, workspace => workspace.Layout, () => CreateLayoutViewModels(model.Layout));
            _propertyListener.Attach(model, workspace => workspace.CurrentMediaFrame, () =>
                                                                                      {
                                                                                          // Model changes can arrive before any layout view
                                                                                          // model exists, and those are ignored.
                                                                                          if (this.Layout == null)
                                                                                              return;

                                                                                          // Mirrors the model's current frame into the layout
                                                                                          // by matching wrapped models. If no layout frame
                                                                                          // wraps it, FirstOrDefault sets null.
                                                                                          this.Layout.CurrentMediaFrame = this.Layout.MediaFrames.FirstOrDefault(mediaFrame => mediaFrame.Model == model.CurrentMediaFrame);
                                                                                      });
        }

        private void DetachFromModel(IImaging3DWorkspace imaging3DWorkspace)
        {
            imaging3DWorkspace.InvokeOnInstanceIfNotNull(workspace => _propertyListener.Detach(workspace));
        }

        private void UpdateMaximizedFrame()
        {
            // The layout's maximized view always follows the model's MaximizedFrame, whichever way
            // it was changed.
            if (Model.MaximizedFrame != null)
            {
                ExecuteMaximizeSpecificFrame();
            }
            else
            {
                ExecuteResetMaximizedFrame();
            }
        }

        private void CreateLayoutViewModels(IImaging3DLayout imaging3DLayout)
        {
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with ref lockTaken, paired with the finally block, releases the
                // lock only if it was actually acquired. Layout rebuilds from ModelChanged and
                // from the model's Layout listener are serialized here.
                Monitor.Enter(_lockObject, ref lockTaken);

                // The outgoing layout's listeners are detached and the layout uninitialized before
                // it is replaced. Without this, its CurrentMediaFrame changes would still call
                // back into this view model.
                Layout.InvokeOnInstanceIfNotNull(layoutViewModel => _propertyListener.Detach(layoutViewModel));
                Layout?.Uninitialize();
                this.Layout = _imaging3DLayoutViewModelFactory.Create(imaging3DLayout);

                // Pushes the new layout's current frame to the model before the listener is
                // attached, so the model matches the layout from the start.
                CurrentMediaFrame = Layout.CurrentMediaFrame;
                // From now on, every change of the layout's current frame is forwarded to the
                // model through the CurrentMediaFrame setter.
                _propertyListener.Attach(Layout, vm => vm.CurrentMediaFrame, () => CurrentMediaFrame = Layout.CurrentMediaFrame);

                // Doesn't belong here, but can't be bothered to come up with some nice interface that would be the
                // perfect fit for only this specific handling (well, and maybe a handful of similar ones, but then
                // it still doesn't belong here).
                foreach (IMediaFrameViewModelVolProjection mediaFrameViewModel in Layout.MediaFrames)
                {
                    // Frames without a usable title get one derived from their media frame type.
                    if (string.IsNullOrWhiteSpace(mediaFrameViewModel.Title))
                    {
                        mediaFrameViewModel.Title = mediaFrameViewModel.Model.GetMFType().ToTextResource();
                    }

                    // Every frame gets a zoom interactor. Panoramas additionally get a jump
                    // interactor below, with a different priority.
                    mediaFrameViewModel.AddInteractor(frame => new InteractorZoom(new PriorityInfo(.1337), mediaFrameViewModel.Model));
                }

                foreach (IMediaFrameVolPanoramaViewModel panorama in this.Layout.MediaFrames.OfType<IMediaFrameVolPanoramaViewModel>())
                {
                    panorama.AddInteractor(frame => new InteractorJumpable(new PriorityInfo(.5), panorama.Model));
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lockObject);
                }
            }
        }
    }
}
