/*
 * Mirrors the compare model's media frames into a read-only collection of frame view models and
 * keeps the selected view model and the model's current frame in step in both directions. Setting
 * the model calls ModelChanged, which detaches listeners from the old model, attaches them to the
 * new one and synchronizes the collection. After that, listener callbacks repeat the same
 * synchronize, update and notify sequence. CurrentMediaFrameChanged events and model property
 * changes both go through UpdateCurrentMediaFrame. Each frame view model from the factory gets a
 * fallback title, a zoom interactor and two context menu entries.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaAspectes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaCompare.Contracts;
using IMediaCompareModel = Evvovik.Business.MediaCompare.Contracts.IMediaCompareModel;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CurrentMediaFrameChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaFrameChangedEvent;

namespace Evvovik.Presentation.MediaCompare
{
    /// <summary>
    /// Frame handling is built on the workspace base's Model. Commands either act on the current
    /// frame view model or, for view-type changes, on the model's first frame.
    /// </summary>
    public class MediaCompareViewModel : DynamicMediaWorkspaceViewModelBase<IMediaCompareModel>, IMediaCompareViewModel
    {
        /// <summary>
        /// Initialised with an empty handler, so raising it needs no null check. It is raised
        /// through the dispatcher after every synchronization.
        /// </summary>
        public event EventHandler MediaFramesChanged = (sender, args) => { };

        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;

        private readonly IOwsEventAggregator _eventAggregator;

        private readonly IUIDispatcherContext _dispatcher;

        /// <summary>
        /// Creates one view model per frame model through ElementViewModelConstructFunc. If
        /// creation throws, it hands the model and exception to OnViewModelConstructException.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<IMediaFrameModel, IMediaFrameViewModel> _collectionSynchronizer;
        /// <summary>
        /// The frame argument is fixed to null, because both overrides below ignore it and use the
        /// model's first frame.
        /// </summary>
        private readonly OwsUICommand<MFType> _changeMediaViewCommand;
        private IMediaFrameViewModel _currentFrameViewModel;
        private IMoveMediaWorkflow _mediaMover;

        public MediaCompareViewModel(DynamicMediaWorkspaceViewModelBaseDIArgs baseDiArgs, INotifyPropertyChangedTalkThroughListener propertyListener, IUIDispatcherContext dispatcher, IMoveMediaWorkflow mediaMover, IOwsEventAggregator eventAggregator) : base(baseDiArgs)
        {
            _eventAggregator = eventAggregator;
            _propertyListener = propertyListener;
            _dispatcher = dispatcher;
            _mediaMover = mediaMover;
            // The synchronizer must exist before MediaFrames wraps its collection, because the
            // wrapper is a live view over it and is never replaced.
            _collectionSynchronizer = new ObservableCollectionSynchronizer<IMediaFrameModel, IMediaFrameViewModel>(ElementViewModelConstructFunc, OnViewModelConstructException);
            MediaFrames = new ReadOnlyObservableCollection<IMediaFrameViewModel>(_collectionSynchronizer.ObservableCollection);
            _changeMediaViewCommand = new OwsUICommand<MFType>(arg => ExecuteChangeView(null, arg), arg => CanExecuteChangeView(null, arg));

            // The event argument is discarded, and the current view model is re-derived from
            // Model.CurrentMediaFrame on the UI thread.
            _eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>()
                .Subscribe(arg => UpdateCurrentMediaFrame(), OwsThreadOption.UIThread);

            RemoveSelectedMeasurementCommand = new OwsUICommand<OwsSourceContextUICommandArg<IMediaCompareViewModel>>(ExecuteRemoveMeasurement, CanExecuteRemoveMeasurement);
            PrintFrameCommand = new OwsUICommand(() => PrintWorkflow.Start(Model));
            NextFrameCommand = new OwsUICommand(OnNextFrame);

            CurrentFrameRotateCommand = new OwsUICommand<double>(RotateCurrentFrame, CanRotateCurrentFrame);

            // These callbacks run for each frame view model the factory creates, so every frame
            // gets the synchronize toggle and the move-media menu.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(frame => CreateMediaFrameContextMenu(frame));
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(frame => CreateMoveMediaContextMenu(_mediaMover, frame));
        }

        public IOwsUICommand NextFrameCommand { get; }

        public IOwsUICommand PrintFrameCommand { get; }

        public IOwsUICommand<double> CurrentFrameRotateCommand { get; }
        public override ICommand ChangeMediaViewCommand => _changeMediaViewCommand;

        public IMediaFrameViewModel CurrentMediaFrame
        {
            get => _currentFrameViewModel;
            set
            {
                // On a change, clears IsSelected on every annotation of every frame view model,
                // then writes the frame's model back into the compare model, or null for a null
                // value. That write reaches UpdateCurrentMediaFrame through the listener, which
                // returns early when the found view model already equals the field.
                CompareSetRaiseProperty(ref _currentFrameViewModel, value,
                    () =>
                    {
                        MediaFrames.Select(mediaFrameViewModel => mediaFrameViewModel.Annotations)
                            .ForEach(annotationList => annotationList.ForEach(annotation => annotation.IsSelected = false));

                        Model.CurrentMediaFrame = value?.Model;
                    },
                    () => CurrentMediaFrame);
            }
        }

        public ReadOnlyObservableCollection<IMediaFrameViewModel> MediaFrames { get; }

        /// <summary>
        /// A plain auto-property that raises no change notification.
        /// </summary>
        public bool IsInFrameAdjustmentMode { get; set; }

        /// <summary>
        /// Change notification for this property comes from the pass-through registered in
        /// AttachToModel.
        /// </summary>
        public bool IsFocusSynchronized => Model.IsFocusSynchronized;

        public ICommand RemoveSelectedMeasurementCommand { get; }

        /// <summary>
        /// Hides the base member and delegates straight to the compare model.
        /// </summary>
        public new bool CanAdd(IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer> items)
        {
            return base.Model.CanAdd(items);
        }

        /// <summary>
        /// Turns add failures into log entries and user messages instead of letting them propagate.
        /// A lock failure is only logged. If either specific exception derives from
        /// OwsBaseException, it must stay above that catch, since C# rejects a catch placed after
        /// one for its base type.
        /// </summary>
        public new void Add(IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer> items)
        {
            try
            {
                base.Model.Add(items);
            }
            catch (OwsInsufficientMemoryException e)
            {
                Logger.Warn("Not enough memory available to display the selected media item(s).", e);

                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new NotEnoughMemoryToOpenMediaMessage());
            }
            catch (LockException e)
            {
                Logger.Warn("Could not lock media.", e);
            }
            catch (OwsBaseException e)
            {
                Logger.ErrorFormat("Couldn't construct media frames for media base models: {0}.", e);

                _eventAggregator.GetEvent<ConfirmMessageEvent>()
                    .Publish(new ConfirmMessage(
                        string.Format(BasicResources.CouldNotAddMediaToWorkspace, e.Message),
                        null,
                        false));
            }
        }

        /// <summary>
        /// Ignores the frame argument and converts the model's first frame, which is null when the
        /// model has none.
        /// </summary>
        protected override void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            Model.ChangeMediaFrame(Model.MediaFrames.FirstOrDefault(), toType);
        }

        /// <summary>
        /// Mirrors ExecuteChangeView, so the command's enabled state follows the first frame only.
        /// </summary>
        protected override bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            return Model.CanChangeMediaFrame(Model.MediaFrames.FirstOrDefault(), toType);
        }

        /// <summary>
        /// Listeners move from the old model to the new one before synchronizing. If the new model
        /// is null, the method returns after detaching and leaves MediaFrames and CurrentMediaFrame
        /// as they were. Otherwise the synchronize runs first so UpdateCurrentMediaFrame can find
        /// the new view models.
        /// </summary>
        protected override void ModelChanged(IMediaCompareModel oldModel, IMediaCompareModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            DetachFromModel(oldModel);
            AttachToModel(newModel);

            if (newModel == null)
            {
                return;
            }

            _collectionSynchronizer.Synchronize(newModel.MediaFrames);
            UpdateCurrentMediaFrame();
            OnMediaFrameViewModelModelsChanged();
        }

        /// <summary>
        /// Does nothing when the current frame is null or not rotatable.
        /// </summary>
        private void RotateCurrentFrame(double angle)
        {
            (CurrentMediaFrame as IRotatableViewAspect)?.RotateCommand.Execute(angle);
        }

        private bool CanRotateCurrentFrame(double angle)
        {
            return CurrentMediaFrame is IRotatableViewAspect && CurrentMediaFrame is IRotatableViewAspect target &&
                   target.RotateCommand.CanExecute(angle);
        }

        /// <summary>
        /// Fills in a missing title from the media root's creation time in the current culture. For
        /// a VolumeModel root, the frame type's text is put in front of it.
        /// </summary>
        private IMediaFrameViewModel ElementViewModelConstructFunc(IMediaFrameModel model)
        {
            IMediaFrameViewModel mediaFrameViewModel = MediaFrameViewModelFactory.CreateViewModel(model);

            if (string.IsNullOrWhiteSpace(mediaFrameViewModel.Title))
            {
                if (mediaFrameViewModel.Model.MediaRoot is VolumeModel)
                {
                    mediaFrameViewModel.Title = (mediaFrameViewModel.Model.GetMFType()).ToTextResource() + " " + mediaFrameViewModel.Model.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    mediaFrameViewModel.Title = mediaFrameViewModel.Model.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentCulture);
                }
            }

            // The zoom interactor receives a delegate rather than a value, so the region it uses
            // is recomputed from all frames each time, including frames added later.
            mediaFrameViewModel.AddInteractor(frame => new InteractorZoom(new PriorityInfo(0.1337), frame, mediaFrame => GetUnionRoi()));
            return mediaFrameViewModel;
        }

        /// <summary>
        /// Needs at least one frame, since First throws on an empty collection. Rect is a struct,
        /// so roi is a local copy and Union grows only that copy. The first frame is unioned with
        /// itself again, which leaves it unchanged. Example: (0,0,10,10) and (5,5,10,10) give
        /// (0,0,15,15).
        /// </summary>
        private Rect GetUnionRoi()
        {
            var roi = MediaFrames.First().Model.TryGetVisualizationInfo().Roi;

            foreach (var frame in MediaFrames)
            {
                roi.Union(frame.Model.TryGetVisualizationInfo().Roi);
            }

            return roi;
        }

        /// <summary>
        /// Removes the selected anchored annotation of the current frame through the frame's model.
        /// </summary>
        private void ExecuteRemoveMeasurement(OwsSourceContextUICommandArg<IMediaCompareViewModel> commandArg)
        {
            var selectedMeasurement = CurrentMediaFrame.Model.Annotations.OfType<IAnchoredAnnotationModel>()
                .First(measurement => measurement.IsSelected);

            if (selectedMeasurement != null)
            {
                CurrentMediaFrame.Model.RemoveAnnotation(selectedMeasurement);
            }
        }

        /// <summary>
        /// The null-conditional chain makes the command disabled when there is no model or no
        /// current frame. It is enabled only when an anchored annotation is selected.
        /// </summary>
        private bool CanExecuteRemoveMeasurement(OwsSourceContextUICommandArg<IMediaCompareViewModel> commandArg)
        {
            var matchingMeasurements = Model?.CurrentMediaFrame?.Annotations;

            return matchingMeasurements != null && matchingMeasurements.OfType<IAnchoredAnnotationModel>().Any(item => item.IsSelected);
        }

        /// <summary>
        /// Queues the raise on the dispatcher, so subscribers run after the current synchronization
        /// work has finished rather than inside it.
        /// </summary>
        private void OnMediaFrameViewModelModelsChanged()
        {
            _dispatcher.BeginInvoke(() => MediaFramesChanged.RaiseEvent(this, EventArgs.Empty));
        }

        private void UpdateCurrentMediaFrame()
        {
            // Matches by the view model's Model property. A null model frame therefore selects the
            // view model whose Model is null, and otherwise null.
            IMediaFrameViewModel currentlyViewedFrameViewModel = MediaFrames.FirstOrDefault(viewmodel => viewmodel.Model == Model.CurrentMediaFrame);

            //Nothing to do if the same view model is already selected or the current frame has no view model yet
            if (_currentFrameViewModel == currentlyViewedFrameViewModel ||
                (Model.CurrentMediaFrame != null && currentlyViewedFrameViewModel == null))
            {
                return;
            }

            CurrentMediaFrame = currentlyViewedFrameViewModel;
        }

        /// <summary>
        /// The three registrations resynchronize when the frame list changes, update the selection
        /// when the model's current frame changes, and forward IsFocusSynchronized notifications as
        /// this object's own.
        /// </summary>
        private void AttachToModel(IMediaCompareModel model)
        {
            if (model != null)
            {
                // Synchronizes from base.Model rather than the captured model. The order is
                // synchronize, then update the current frame, then notify, the same as in
                // ModelChanged.
                _propertyListener.Attach<IMediaCompareModel, IOwsReadOnlyList<IMediaFrameModel>>(model, mediaCompareModel => mediaCompareModel.MediaFrames, () => { _collectionSynchronizer.Synchronize(((IMediaWorkspaceModel) base.Model).MediaFrames); UpdateCurrentMediaFrame(); OnMediaFrameViewModelModelsChanged(); });
                _propertyListener.Attach(model, mediaCompareModel => mediaCompareModel.CurrentMediaFrame, UpdateCurrentMediaFrame);
                _propertyListener.AttachPassThrough(model, mediaCompareModel => mediaCompareModel.IsFocusSynchronized, this);
            }
        }

        /// <summary>
        /// Called with the outgoing model, which may be null on first assignment.
        /// </summary>
        private void DetachFromModel(INotifyPropertyChanged model)
        {
            model?.InvokeOnInstanceIfNotNull(listener => _propertyListener.Detach(listener));
        }

        /// <summary>
        /// Shows the media root's name and category with the exception text, then removes the frame
        /// from the compare model, so a frame that failed to build is dropped from the model.
        /// </summary>
        private void OnViewModelConstructException(IMediaFrameModel mediaFrameModel, Exception exception)
        {
            Logger.Error($"Exception building view model for {mediaFrameModel.Guid}", exception);

            _eventAggregator.GetEvent<ConfirmMessageEvent>()
                .Publish(
                    new ConfirmMessage(string.Format(CultureInfo.InvariantCulture, Resources.ErrDisplayingMedia, mediaFrameModel.MediaRoot.Name, mediaFrameModel.MediaRoot.MediaDescriptor.Category, exception.Message),
                        null,
                        false));

            Model.Remove(new[] {mediaFrameModel});
        }

        /// <summary>
        /// The toggle is enabled only while the model holds more than one frame. Its checked state
        /// reads IsFocusSynchronized, and toggling is a no-op without a model.
        /// </summary>
        private void CreateMediaFrameContextMenu(IMediaFrameViewModel mediaFrame)
        {
            var contextMenuButton = new ContextMenuToggleItem(
                label: Resources.Label_SynchronizeViews,
                alternativeLabel: Resources.Label_ReleaseSynchronizeViews,
                toggle: () =>
                {
                    Model?.ToggleSynchronizeFocus();
                },
                isEnabled: () => { return Model != null && Model.MediaFrames != null && Model.MediaFrames.Count > 1; },
                toolTip: Resources.Tooltip_SynchronizeViews,
                iconName: "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconLink.png",
                isChecked: () => { return IsFocusSynchronized; },
                alternativeIconName: "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconUnLink.png");

            // Appended to each frame's own menu, so every frame carries a separate instance bound
            // to the same compare model.
            mediaFrame.ContextMenuConfig.Children.Add(contextMenuButton);
        }

        private void OnNextFrame()
        {
            // Assigning through the property also clears annotation selections and updates the
            // model's current frame.
            CurrentMediaFrame = GetNextFrame();
        }

        /// <summary>
        /// Returns the frame after the current one, wrapping to the first after the last. The loop
        /// counts up to and including the current frame, so index ends one past it. With 3 frames
        /// and the current one at position 1, index becomes 2 and the third frame is returned; with
        /// the current one last, index reaches 3 and is reset to 0. If the current frame is not in
        /// the collection, the loop runs to the end and also wraps to 0. With no current frame the
        /// first frame is returned; with an empty collection null is returned.
        /// </summary>
        private IMediaFrameViewModel GetNextFrame()
        {
            if (CurrentMediaFrame != null)
            {
                int index = 0;
                foreach (var mediaFrame in MediaFrames)
                {
                    index++;
                    if (mediaFrame == CurrentMediaFrame)
                    {
                        break;
                    }
                }

                if (index == MediaFrames.Count)
                {
                    index = 0;
                }

                return MediaFrames.ElementAtOrDefault(index);
            }
            else
            {
                return MediaFrames.FirstOrDefault();
            }
        }
    }
}
