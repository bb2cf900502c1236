/*
 * Adapts a 3D imaging workspace model for the view, keeping a layout view model and the workspace
 * in step. When a model is set, the class subscribes to the model's layout, current frame,
 * maximized frame and pass-through properties. A layout change rebuilds the layout view model and
 * gives its frames titles and interactors. The current frame is synced both ways: the layout's
 * choice is written into the model, and a model change selects the matching frame view model.
 * Maximize commands go to the model, and its maximized-frame change then drives the layout view.
 */
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Imaging3D.Resources.Properties;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Services;
using Evvovik.Sidexis.Common.Resources;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using System;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Tools.Types;
using VelnoLin.Presentation.Common.Contracts.Commands;

namespace Evvovik.Presentation.Imaging3D
{
    public class Imaging3DWorkspaceViewModel : SidexisMediaWorkspaceViewModelBase<IImaging3DWorkspace>, IImaging3DWorkspaceViewModel
    {
        /// <summary>
        /// Guards CreateLayoutViewModels so two rebuilds cannot interleave their detach, create and
        /// attach steps.
        /// </summary>
        private readonly object _lockObject;
        /// <summary>
        /// Carries every subscription to the model and the layout view model; detached per object
        /// on change and all at once on Dispose.
        /// </summary>
        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;
        private readonly IImaging3DLayoutViewModelFactory _imaging3DLayoutViewModelFactory;
        private readonly ILogger _logger;

        private IImaging3DLayoutViewModel _layout;
        private IMoveMediaWorkflow _mediaMover;

        public IMediaFrameViewModel CurrentMediaFrame
        {
            get
            {
                // Null until a layout view model has been created.
                return Layout?.CurrentMediaFrame;
            }
            // The assigned value is never read; the setter copies Layout.CurrentMediaFrame into
            // the model, so Layout must be non-null when it runs.
            private set
            {
                // The frame only changes when the layout has a current frame that differs from the
                // model's; on a change, every annotation in every frame is deselected before the model is
                // updated, so no selection carries over to the new frame.
                if (Layout.CurrentMediaFrame == null || Model.CurrentMediaFrame == Layout.CurrentMediaFrame.Model)
                    return;

                Model.MediaFrames
                    .Select(mediaFrame => mediaFrame.Annotations)
                    .ForEach(annotationList => {
                        annotationList.ForEach(annotation => {
                            annotation.IsSelected = false;
                        });
                    });
                // Setting the model raises its CurrentMediaFrame change, which the listener maps
                // back to the layout; the equality guard above ends that round trip.
                Model.CurrentMediaFrame = Layout.CurrentMediaFrame.Model;
                RaisePropertyChanged(nameof(CurrentMediaFrame));
            }
        }

        public IOwsUICommand CurrentFrameMaximizeCommand { get; }
        public IOwsUICommand CurrentFrameToggleMaximizeCommand { get; }
        public IOwsUICommand ResetMaximizedFrameCommand { get; }
        public IOwsUICommand PrintFrameCommand { get; }
        public IOwsUICommand NextFrameCommand { get; }
        public ICommand RemoveSelectedMeasurementCommand { get; }

        public Imaging3DWorkspaceViewModel(SidexisMediaWorkspaceViewModelBaseDIArgs baseDiArgs, IImaging3DLayoutViewModelFactory imaging3DLayoutViewModelFactory, IMoveMediaWorkflow mediaMover, INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener, ILoggerService loggerService)
            : base(baseDiArgs)
        {
            _imaging3DLayoutViewModelFactory = imaging3DLayoutViewModelFactory;
            _mediaMover = mediaMover;
            // The layout factory builds its frames through the base class's frame factory, the
            // same one the RegisterOnCreated callbacks below are registered on.
            _imaging3DLayoutViewModelFactory.ViewModelFactory = MediaFrameViewModelFactory;
            _propertyListener = notifyPropertyChangedTalkThroughListener;
            _lockObject = new object();
            _logger = loggerService.GetLogger(GetType());

            CurrentFrameMaximizeCommand = new OwsUICommand(RequestMaximizeFrame, () => true);
            NextFrameCommand = new OwsUICommand(OnNextFrame);
            PrintFrameCommand = new OwsUICommand(OnPrintFrame);
            ResetMaximizedFrameCommand = new OwsUICommand(RequestDemaximizeFrame);
            CurrentFrameToggleMaximizeCommand = new OwsUICommand(ExecuteToggleCurrentFrameMaximizeCommand, () => true);
            RemoveSelectedMeasurementCommand = new OwsUICommand< OwsSourceContextUICommandArg< SidexisMediaWorkspaceViewModelBase< IImaging3DWorkspace> > >(ExecuteRemoveMeasurement, CanExecuteRemoveMeasurement);
            // Panorama frames that support inspection get an extra show/hide inspection menu item
            // as soon as they are created.
            MediaFrameViewModelFactory.RegisterOnCreated<IInspectableMediaFrameVolPanoramaViewModel>(CreateContextMenuForInspectablePanorama);
            // Every created frame gets a context menu for moving its media through the injected
            // workflow.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(frame => CreateMoveMediaContextMenu(_mediaMover, frame));
        }

        public void RequestDemaximizeFrame()
        {
            Model.DemaximizeFrame();
        }

        /// <summary>
        /// Does nothing without a current frame. The layout view only follows later, through the
        /// model's MaximizedFrame change handled in UpdateMaximizedFrame.
        /// </summary>
        public void RequestMaximizeFrame()
        {
            if (CurrentMediaFrame == null)
                return;
            Model.MaximizeFrame(CurrentMediaFrame.Model);
        }

        public IImaging3DLayoutViewModel Layout
        {
            get { return _layout; }
            private set
            {
                CompareSetRaiseProperty(ref _layout, value, () => Layout);
            }
        }

        public bool IsAnnotationHidden
        {
            get
            {
                return Model.IsAnnotationHidden;
            }
        }

        /// <summary>
        /// The base call runs first, then subscriptions move from the old model to the new one
        /// before the layout view models are built.
        /// </summary>
        protected override void ModelChanged(IImaging3DWorkspace oldModel, IImaging3DWorkspace newModel)
        {
            base.ModelChanged(oldModel, newModel);

            DetachFromModel(oldModel);
            AttachToModel(newModel);

            // Layout view models are built here only for a new, non-null model that has a layout
            // while none exist yet; any other case is logged as an error and left to the Layout
            // subscription.
            if (oldModel != newModel && newModel != null && newModel.Layout != null && Layout == null)
                CreateLayoutViewModels(newModel.Layout);
            else _logger.Error("ModelChanged: model state invalid for creation of layout viewmodels");
        }

        protected override void Dispose(bool isDisposing)
        {
            // Drops all subscriptions so model and layout changes no longer reach this instance
            // after disposal.
            _propertyListener.DetachAll();
            base.Dispose(isDisposing);
        }


        private void CreateContextMenuForInspectablePanorama(IInspectableMediaFrameVolPanoramaViewModel inspectablePanoramaViewModel)
        {
            // The toggle can run only when no frame is maximized or this panorama is the maximized
            // one; its label follows IsInspectorVisible.
            inspectablePanoramaViewModel.ContextMenuConfig.Children.Add(new ContextMenuToggleItem(null, Resources.ShowInspectionWindow, Resources.HideInspectionWindow, new OwsUICommand(inspectablePanoramaViewModel.ToggleInspectionWindowCommand.Execute, objParam => Model.MaximizedFrame == inspectablePanoramaViewModel.Model || Model.MaximizedFrame == null), Resources.InspectionWindowToolTip, "Evvovik.Sidexis.Common.Resources;component/Resources/IconInspectionView.png", null, () => inspectablePanoramaViewModel.IsInspectorVisible));
        }

        private void ExecuteToggleCurrentFrameMaximizeCommand()
        {
            if (CurrentMediaFrame == null)
                return;
            // Compares the models, not the view models, because the workspace stores its maximized
            // frame as a model.
            if (Model.MaximizedFrame == CurrentMediaFrame.Model)
            {
                RequestDemaximizeFrame();
            }
            else
            {
                RequestMaximizeFrame();
            }
        }

        private void OnNextFrame()
        {
            // Setting the layout's frame fires the layout subscription, which copies the choice
            // into the model.
            Layout.CurrentMediaFrame = GetNextFrame();
        }

        private IMediaFrameViewModel GetNextFrame()
        {
            // With no current frame the first frame is chosen; First throws if the layout has no
            // frames.
            if (CurrentMediaFrame == null)
                return Layout.MediaFrames.First();

            var currentIndex = 0;
            var frames = Layout.MediaFrames.ToList();

            // After the loop currentIndex is one past the current frame's position, which is the
            // next frame's index. With three frames and the second current, the loop stops at 2
            // and the third frame is returned.
            foreach (var frame in frames)
            {
                currentIndex++;
                if (frame == CurrentMediaFrame)
                    break;
            }

            // move to the first one if on the last frame
            if (currentIndex == frames.Count)
            {
                currentIndex = 0;
            }

            return Layout.MediaFrames.ElementAt(currentIndex);
        }

        private void OnPrintFrame()
        {
            // A maximized frame is printed alone; otherwise the whole workspace is printed.
            if (Model.MaximizedFrame != null)
            {
                PrintWorkflow.Start(Model.MaximizedFrame);
            }
            else
            {
                PrintWorkflow.Start(Model);
            }
        }

        private void ExecuteMaximizeSpecificFrame()
        {
            Layout.RequestMaximizeView();
        }

        private void ExecuteResetMaximizedFrame()
        {
            Layout.RequestResetMaximizeView();
        }

        private void AttachToModel(IImaging3DWorkspace model)
        {
            if (model == null)
                return;

            // A new model layout replaces the whole layout view model.
            _propertyListener.Attach(model, workspace => workspace.Layout, () =>
            {
                CreateLayoutViewModels(model.Layout);
            });

            _propertyListener.Attach(model, workspace => workspace.CurrentMediaFrame, () =>
            {
                if (Layout == null)
                    return;

                // Picks the layout frame whose model is the model's current frame, or null when
                // none matches.
                Layout.CurrentMediaFrame = Layout.MediaFrames.FirstOrDefault(mediaFrame => mediaFrame.Model == model.CurrentMediaFrame);
            });
            // Pass-through subscriptions re-raise these model property changes on this view model,
            // so IsAnnotationHidden and frame bindings refresh.
            _propertyListener.AttachPassThrough(model, (workspace => workspace.IsAnnotationHidden), this);
            _propertyListener.AttachPassThrough(model, (workspace => workspace.MediaFrames), this);
            _propertyListener.Attach(model, workspace => workspace.MaximizedFrame, UpdateMaximizedFrame);
        }

        private void DetachFromModel(IImaging3DWorkspace imaging3DWorkspace)
        {
            imaging3DWorkspace?.InvokeOnInstanceIfNotNull(workspace =>
            {
                _propertyListener.Detach(workspace);
            });
        }

        /// <summary>
        /// Turns the model's maximized state into a request to the layout view to maximize or
        /// reset.
        /// </summary>
        private void UpdateMaximizedFrame()
        {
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
            lock (_lockObject)
            {
                // The old layout is detached and uninitialized before replacement, so its
                // CurrentMediaFrame changes stop reaching this view model.
                Layout?.InvokeOnInstanceIfNotNull(layoutViewModel => 
                                                  { _propertyListener.Detach(layoutViewModel); });
                Layout?.InvokeOnInstanceIfNotNull(layoutViewModel =>
                { layoutViewModel.Uninitialize(); });

                Layout = _imaging3DLayoutViewModelFactory.Create(imaging3DLayout);
                // Pushes the new layout's current frame into the model, clearing annotation
                // selections if it differs.
                CurrentMediaFrame = Layout.CurrentMediaFrame;

                // From now on each frame the layout selects is written into the model.
                _propertyListener.Attach(Layout, (layoutViewModel => layoutViewModel.CurrentMediaFrame), () =>
                {
                    CurrentMediaFrame = Layout.CurrentMediaFrame;
                });
                foreach (var mediaFrameViewModel in Layout.MediaFrames)
                {
                    // Frames without a usable title fall back to a text resource for their frame
                    // type.
                    if (String.IsNullOrWhiteSpace(mediaFrameViewModel.Title))
                        mediaFrameViewModel.Title = mediaFrameViewModel.Model.GetMFType().ToTextResource();

                    // Every frame gets a zoom interactor bound to its model.
                    mediaFrameViewModel.AddInteractor(frame => new InteractorZoom(new PriorityInfo(0.1337), mediaFrameViewModel.Model));
                }

                Layout.MediaFrames
                    .OfType<IMediaFrameVolPanoramaViewModel>()
                    .ForEach(vm =>
                    {

                        // Only volume panorama frames also get a jump interactor, with their model
                        // cast to the panorama model type.
                        vm.AddInteractor(frame => new InteractorJumpable(new PriorityInfo(0.5), (IMediaFrameVolPanoramaModel)vm.Model));
                    });
            }
        }

    }
}
