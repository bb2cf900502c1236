/*
 * Presents a media comparison workspace by mirroring the frames of a MediaCompareModel into a
 * read-only collection of frame view models and tracking which of them is current. ModelChanged
 * detaches listeners from the old model, attaches them to the new one, synchronizes the frame
 * collection and then resolves the current frame. After that, changes to the model's
 * CurrentMediaFrame or MediaFrames flow back through property listeners. Two event-aggregator
 * subscriptions keep the current frame and the anatomic regions up to date until OnClosed removes
 * them. Commands step through frames, rotate, print, change the view type and remove a selected
 * measurement.
 */
#region [Using] ----------------

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xaml;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaCompare;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using MediaCategory = VelnoLin.Tools.Extensions.Media.MediaCategory;
using MFType = Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.MFType;
using MediaCompareResources = Evvovik.MediaCompare.Resources.Properties.Resources;
#endregion

namespace Evvovik.Presentation.MediaCompare
{
    #region [MediaCompareViewModel] ----------------

    /// <summary>
    /// Also serves as a drop target for media summary containers and as a closable workspace; add
    /// and remove requests are delegated to the model.
    /// </summary>
    public class MediaCompareViewModel : DynamicMediaWorkspaceViewModelBase<MediaCompareModel>, IDataTarget<IMediaSummaryContainer>, IClosable
    {

        /// <summary>
        /// Attaches to the model's property changes in AttachToModel and is released again per
        /// model in DetachFromModel.
        /// </summary>
        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;
        private readonly IOwsEventAggregator _eventAggregator;

        private readonly IUIDispatcherContext _dispatcher;

        /// <summary>
        /// Builds one view model per frame model through ElementViewModelConstructFunc. When
        /// construction fails it calls OnViewModelConstructException, which drops that frame from
        /// the model.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<IMediaFrameModel, IMediaFrameViewModel> _collectionSynchronizer;

        /// <summary>
        /// Ignores any frame argument and always acts on the model's first frame; see
        /// ExecuteChangeView.
        /// </summary>
        private readonly OwsUICommand<MFType> _changeMediaViewCommand;


        /// <summary>
        /// Backing field that UpdateCurrentMediaFrame compares against directly, so an unchanged
        /// selection triggers no setter logic.
        /// </summary>
        private IMediaFrameViewModel _currentFrameViewModel;
        private IMoveMediaWorkflow _mediaMover;

        private bool _isPlaceHolderShown;

        /// <summary>
        /// These tokens are kept so that OnClosed can unsubscribe exactly these handlers.
        /// </summary>
        private IOwsSubscriptionToken _tokenAnatomicRegions;
        private IOwsSubscriptionToken _tokenMediaFrameChanged;



        #region events

        /// <summary>
        /// Starts with an empty handler, so the event always has at least one subscriber. It is
        /// raised asynchronously through OnMediaFrameViewModelModelsChanged.
        /// </summary>
        public event EventHandler MediaFramesChanged = (sender, args) => { };


        #endregion

        /// <summary>
        /// Commands are created before the synchronizer and the subscriptions exist. Each of them
        /// only touches that state when invoked, not at construction time.
        /// </summary>
        public MediaCompareViewModel(DynamicMediaWorkspaceViewModelBaseDIArgs baseDiArgs,
                                     INotifyPropertyChangedTalkThroughListener propertyListener,
                                     IUIDispatcherContext dispatcher,
                                     IMoveMediaWorkflow mediaMover,
                                     IOwsEventAggregator eventAggregator,
                                     MediaDropHelper mediaDropHelper)
            : base(baseDiArgs)
        {
            PreviousFrameCommand = new OwsUICommand(OnPreviousFrame);
            NextFrameCommand = new OwsUICommand(OnNextFrame);
            PrintFrameCommand = new OwsUICommand(() => PrintWorkflow.Start(Model));
            CurrentFrameRotateCommand = new OwsUICommand<double>(RotateCurrentFrame, CanRotateCurrentFrame);


            _propertyListener = propertyListener;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _mediaMover = mediaMover;
            // The first delegate constructs the view models; the second handles exceptions thrown
            // during construction.
            _collectionSynchronizer = new ObservableCollectionSynchronizer<IMediaFrameModel, IMediaFrameViewModel>(
                ElementViewModelConstructFunc,
                OnViewModelConstructException);
            // Wraps the synchronizer's live collection, so bindings see every resynchronization
            // but cannot modify the list.
            MediaFrames = new ReadOnlyObservableCollection<IMediaFrameViewModel>(_collectionSynchronizer.ObservableCollection);
            // Both handlers are delivered on the UI thread because they change bound properties.
            _tokenAnatomicRegions = eventAggregator.GetEvent<AnatomicRegionChangedEvent>().Subscribe(OnAnatomicRegionChanged, OwsThreadOption.UIThread);
            _tokenMediaFrameChanged = eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Subscribe(arg => UpdateCurrentMediaFrame(), OwsThreadOption.UIThread);
            _changeMediaViewCommand = new OwsUICommand<MFType>(arg => ExecuteChangeView(null, arg), arg => CanExecuteChangeView(null, arg));
            ((IMediaFrameViewModelInterceptor)MediaFrameViewModelFactory).RegisterOnCreated<IMediaFrameViewModel>(CreateMediaFrameContextMenu);
            ((IMediaFrameViewModelInterceptor)MediaFrameViewModelFactory).RegisterOnCreated<IMediaFrameViewModel>(frame => this.CreateMoveMediaContextMenu(_mediaMover, frame));


            // The command argument is not used by either delegate; both work on the current frame.
            RemoveSelectedMeasurementCommand = new OwsUICommand<OwsSourceContextUICommandArg<MediaCompareViewModel>>(ExecuteRemoveMeasurement, CanExecuteRemoveMeasurement);

            MediaDropHelper = mediaDropHelper;
        }


        #region Properties

        #region IDataTarget RegionBindingProperties

        /// <summary>
        /// Returns false while a placeholder is already shown, or with zero or one frame. Otherwise
        /// the model decides whether one more slot fits. For example, with two frames of which one
        /// is a volume, the model is asked with (3, 1).
        /// </summary>
        public bool CanAddPlaceholder
        {
            get
            {
                if (IsPlaceHolderShown)
                    return false;

                if (this.MediaFrames.Count <= 1)
                    return false;

                return Model.CanAddPlaceholder(MediaFrames.Count + 1, GetCountOfOpenVolumes());
            }
        }

        public IOwsUICommand PreviousFrameCommand { get; }
        public IOwsUICommand NextFrameCommand { get; }
        public IOwsUICommand PrintFrameCommand { get; }
        public IOwsUICommand<double> CurrentFrameRotateCommand { get; }

        public override ICommand ChangeMediaViewCommand => _changeMediaViewCommand;

        /// <summary>
        /// Setting a different frame pushes its model into Model.CurrentMediaFrame. It also clears
        /// IsSelected on the annotation view models of every frame, so no selection carries over
        /// when the current frame changes.
        /// </summary>
        public IMediaFrameViewModel CurrentMediaFrame
        {
            get { return _currentFrameViewModel; }
            set
            {
                base.CompareSetRaiseProperty(ref _currentFrameViewModel, value, () =>
                {
                    // A null view model clears the model's current frame as well.
                    Model.CurrentMediaFrame = value?.Model;
                    _collectionSynchronizer.ObservableCollection.ForEach(mediaFrameViewModel => mediaFrameViewModel.Annotations.ForEach(annotation => annotation.IsSelected = false));
                }, () => CurrentMediaFrame);
            }
        }

        public ReadOnlyObservableCollection<IMediaFrameViewModel> MediaFrames { get; }


        /// <summary>
        /// The setter raises both notifications even when the value is unchanged, because
        /// CanAddPlaceholder is derived from this flag.
        /// </summary>
        public bool IsPlaceHolderShown
        {
            get
            {
                return _isPlaceHolderShown;
            }
            set
            {
                _isPlaceHolderShown = value;
                this.RaisePropertyChanged(nameof(IsPlaceHolderShown));
                this.RaisePropertyChanged(nameof(CanAddPlaceholder));
            }
        }

        public bool IsInFrameAdjustmentMode { get; set; }


        /// <summary>
        /// Read straight from the model. Change notifications for it are forwarded by the
        /// pass-through listener set up in AttachToModel.
        /// </summary>
        public bool IsFocusSynchronized { get { return Model.IsFocusSynchronized; } }


        public ICommand RemoveSelectedMeasurementCommand { get; }


        public MediaDropHelper MediaDropHelper { get; }

        #endregion IDataTarget RegionBindingProperties

        #endregion Properties


        #region IDataTarget - Methods


        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return Model.CanAdd(items);
        }

        /// <summary>
        /// Adds through the model and refreshes CanAddPlaceholder only on success. Memory shortage
        /// and generic OwsBaseException failures are logged and shown to the user as a confirm
        /// message. A lock failure is only logged. Any other exception type propagates to the
        /// caller.
        /// </summary>
        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            try
            {
                Model.Add(items);
                // CanAddPlaceholder depends on the frame count, which the add may have changed.
                RaisePropertyChanged(nameof(CanAddPlaceholder));
            }
            catch (OwsInsufficientMemoryException argOutOfRangeException)
            {
                Logger.Warn("Not enough memory available to display the selected media item(s).", argOutOfRangeException);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new NotEnoughMemoryToOpenMediaMessage());
            }
            catch (LockException lockException)
            {
                Logger.Warn("Could not lock media.", lockException);
            }
            catch (OwsBaseException OwsBaseException)
            {
                Logger.ErrorFormat("Couldn't construct media frames for media base models: {0}.", OwsBaseException);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(String.Format(BasicResources.CouldNotAddMediaToWorkspace, OwsBaseException.Message)));
            }
        }

        /// <summary>
        /// Refreshes CanAddPlaceholder after removal because the frame count feeds into it.
        /// </summary>
        public void Remove(IEnumerable<IMediaFrameModel> framesToRemove)
        {
            Model.Remove(framesToRemove);
            RaisePropertyChanged(nameof(CanAddPlaceholder));
        }

        #endregion IDataTarget - Methods

        #region IClosable


        /// <summary>
        /// Never objects to closing; the returned list is always empty.
        /// </summary>
        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return new List<QueryObjection>();
        }

        public void OnClosing()
        { }

        /// <summary>
        /// Ends the two event subscriptions made in the constructor, so no more UI-thread callbacks
        /// reach this instance.
        /// </summary>
        public void OnClosed()
        {
            _eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Unsubscribe(_tokenMediaFrameChanged);
            _eventAggregator.GetEvent<AnatomicRegionChangedEvent>().Unsubscribe(_tokenAnatomicRegions);
        }


        #endregion IClosable



        /// <summary>
        /// The frame argument is ignored; the change always targets the model's first frame. When
        /// the model has no frames, null is passed on to the model.
        /// </summary>
        protected override void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            Model.ChangeMediaFrame(Model.MediaFrames.FirstOrDefault(), toType);
        }

        protected override bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            return Model.CanChangeMediaFrame(Model.MediaFrames.FirstOrDefault(), toType);
        }


        /// <summary>
        /// The old model is detached before the new one is attached, so the listeners never observe
        /// two models at once. For a null new model the method returns after detaching, without
        /// resynchronizing MediaFrames.
        /// </summary>
        protected override void ModelChanged(MediaCompareModel oldModel, MediaCompareModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            DetachFromModel(oldModel);

            AttachToModel(newModel);

            if (newModel == null)
                return;

            // The collection must be synchronized first, because UpdateCurrentMediaFrame searches
            // MediaFrames for the model's current frame.
            _collectionSynchronizer.Synchronize(newModel.MediaFrames);

            UpdateCurrentMediaFrame();

            OnMediaFrameViewModelModelsChanged();
        }

        /// <summary>
        /// Counts frames whose media root implements IVolumeModel; this count feeds the placeholder
        /// check.
        /// </summary>
        private int GetCountOfOpenVolumes()
        {
            return MediaFrames.Count(frame => frame.Model.MediaRoot is IVolumeModel);
        }

        /// <summary>
        /// Does nothing unless the current frame implements IRotatableViewAspect. Otherwise the
        /// angle is forwarded to that frame's own rotate command.
        /// </summary>
        private void RotateCurrentFrame(double param)
        {
            ObjectExtensions.InvokeIfTypeIs<IRotatableViewAspect>(CurrentMediaFrame, target => target.RotateCommand.Execute(param));

        }

        /// <summary>
        /// The explicit type check makes the command disabled when there is no rotatable current
        /// frame.
        /// </summary>
        private bool CanRotateCurrentFrame(double arg)
        {
            if (!(CurrentMediaFrame is IRotatableViewAspect)) return false;
            return ObjectExtensions.InvokeIfTypeIs<IRotatableViewAspect, bool>(CurrentMediaFrame, target => target.RotateCommand.CanExecute(arg));
        }


        #region Private Helper Methods

        /// <summary>
        /// Each new frame view model gets a zoom interactor whose target region is computed by
        /// GetUnionRoi at the moment the zoom is used. A blank title is filled from the media root.
        /// Volume roots get the frame type text followed by the creation timestamp; other roots get
        /// just the timestamp, formatted in the current culture.
        /// </summary>
        private IMediaFrameViewModel ElementViewModelConstructFunc(IMediaFrameModel model)
        {
            var newElementViewModel = this.MediaFrameViewModelFactory.CreateViewModel(model);
            newElementViewModel.AddInteractor(inframe => new InteractorZoom(new PriorityInfo(0.1337), inframe, mediaFrame => GetUnionRoi()));
            if (string.IsNullOrWhiteSpace(newElementViewModel.Title))
            {
                if (((IMediaFrameModel)((IViewModel<IMediaFrameModel>)newElementViewModel).Model).MediaRoot is VolumeModel)
                    newElementViewModel.Title = ((IMediaFrameModel)((IViewModel<IMediaFrameModel>)newElementViewModel).Model).GetMFType().ToTextResource() + " " +
                                                ((IMediaBaseModel)((IMediaFrameModel)((IViewModel<IMediaFrameModel>)newElementViewModel).Model).MediaRoot).CreationTimeStamp.ToString(CultureInfo.CurrentCulture);
                else
                    newElementViewModel.Title = ((IMediaBaseModel)((IMediaFrameModel)((IViewModel<IMediaFrameModel>)newElementViewModel).Model).MediaRoot).CreationTimeStamp.ToString(CultureInfo.CurrentCulture);
            }
            return newElementViewModel;
        }


        /// <summary>
        /// Starts from the first frame's region of interest and unions in every frame's region,
        /// including the first one again. The result therefore covers all frames. First() requires
        /// at least one frame in MediaFrames.
        /// </summary>
        private Rect GetUnionRoi()
        {
            //not every frame presenter supports this property, but as all used frame providers do not support roi, we currently use no check
            var result = MediaFrames.First().Model.TryGetVisualizationInfo();
            var roi = result.Roi;
            using (var enumerator = MediaFrames.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var mediaFrameViewModel = enumerator.Current;
                    var visResult = mediaFrameViewModel.Model.TryGetVisualizationInfo();
                    // Rect is a value type, so Union only grows the local copy held in roi.
                    roi.Union(visResult.Roi);
                }
            }

            return roi;
        }

        #region Event-Handling Helper Methods

        /// <summary>
        /// Removes the first selected widget annotation from the current frame's model, if there is
        /// one. The command is only enabled when such an annotation exists; see
        /// CanExecuteRemoveMeasurement.
        /// </summary>
        private void ExecuteRemoveMeasurement(OwsSourceContextUICommandArg<MediaCompareViewModel> obj)
        {
            var measurement = CurrentMediaFrame.Model.Annotations.OfType<IWidgetAnnotationModel>()
                .FirstOrDefault(item => item.IsSelected);
            if (measurement != null)
            {
                CurrentMediaFrame.Model.RemoveAnnotation(measurement);
            }
        }

        /// <summary>
        /// Reads the selection from the model's current frame. It returns false when the model, the
        /// current frame or its annotations are null.
        /// </summary>
        private bool CanExecuteRemoveMeasurement(OwsSourceContextUICommandArg<MediaCompareViewModel> obj)
        {
            var annotations = Model?.CurrentMediaFrame?.Annotations;

            if (annotations != null)
            {
                return annotations.OfType<IWidgetAnnotationModel>().Any(item => item.IsSelected);
            }

            return false;
        }

        /// <summary>
        /// BeginInvoke queues the event instead of raising it inline, so handlers run after the
        /// current resynchronization has finished.
        /// </summary>
        private void OnMediaFrameViewModelModelsChanged()
        {
            _dispatcher.BeginInvoke(() =>
            {
                MediaFramesChanged?.RaiseEvent(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Finds the view model whose model is the model's current frame. If the model names a
        /// frame that has no view model yet, the old selection is kept rather than cleared. If the
        /// model has no current frame, the selection becomes null.
        /// </summary>
        private void UpdateCurrentMediaFrame()
        {
            var newValue = MediaFrames.FirstOrDefault(viewmodel => viewmodel.Model == Model.CurrentMediaFrame);

            if (_currentFrameViewModel == newValue)
                return;

            if (newValue != null || Model.CurrentMediaFrame == null)
                CurrentMediaFrame = newValue;
        }

        #endregion Event-Handling Helper Methods


        #region Model Attaching Helper Methods

        /// <summary>
        /// Registers three listeners on the new model. A change of the current frame reselects it.
        /// A change of MediaFrames resynchronizes the collection, reselects the current frame and
        /// raises MediaFramesChanged. Changes of IsFocusSynchronized are passed through to this
        /// view model.
        /// </summary>
        private void AttachToModel(MediaCompareModel model)
        {
            if (model == null)
                return;

            _propertyListener.Attach(model, mediaCompareModel => mediaCompareModel.CurrentMediaFrame, UpdateCurrentMediaFrame);
            // The collection handler runs synchronously through a UI dispatcher because the
            // synchronized collection is bound to the view. It reads the Model property rather
            // than the model parameter.
            _propertyListener.Attach(model, mediaCompareModel => mediaCompareModel.MediaFrames, () => new UIDispatcherContext().Invoke(() =>
            {
                _collectionSynchronizer.Synchronize(Model.MediaFrames);
                UpdateCurrentMediaFrame();
                OnMediaFrameViewModelModelsChanged();
            }));
            _propertyListener.AttachPassThrough(model, mediaCompareModel => mediaCompareModel.IsFocusSynchronized, this);
        }

        /// <summary>
        /// A null model is skipped, so ModelChanged can call this on the first assignment.
        /// </summary>
        private void DetachFromModel(INotifyPropertyChanged model)
        {
            ObjectExtensions.InvokeOnInstanceIfNotNull(model, listener => _propertyListener.Detach(listener));
        }

        #endregion Model Attaching Helper Methods


        /// <summary>
        /// Logs the failure and shows the media name, category and error text to the user. It then
        /// removes the frame from the model, so the model no longer holds a frame that could not be
        /// displayed.
        /// </summary>
        private void OnViewModelConstructException(IMediaFrameModel mediaFrameModel, Exception exception)
        {
            Logger.Error("Exception building view model for " + mediaFrameModel.Guid, exception);
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(String.Format(CultureInfo.InvariantCulture, MediaCompareResources.ErrDisplayingMedia, ((IMediaBaseModel)mediaFrameModel.MediaRoot).Name, ((IMediaBaseModel)mediaFrameModel.MediaRoot).MediaDescriptor.Category, exception.Message)));
            Model.Remove(new[] { mediaFrameModel });
        }


        /// <summary>
        /// Adds a toggle that switches focus synchronization on the model. The toggle is enabled
        /// only with more than one frame; a missing model or frame list yields -1 and disables it.
        /// Its checked state follows IsFocusSynchronized, and the checked-state text and icon show
        /// the release action.
        /// </summary>
        private void CreateMediaFrameContextMenu(IMediaFrameViewModel mediaFrame)
        {
            ContextMenuItem contextMenuItem = new ContextMenuItem(null,
                                                                  e => Model?.ToggleSynchronizeFocus(),
                                                                  e => (Model?.MediaFrames?.Count ?? -1) > 1,
                                                                  null,
                                                                  e => IsFocusSynchronized,
                                                                  null,
                                                                  null);

            contextMenuItem.Text = MediaCompareResources.Label_SynchronizeViews;
            contextMenuItem.CheckedStateText = MediaCompareResources.Label_ReleaseSynchronizeViews;
            contextMenuItem.Tooltip = MediaCompareResources.Tooltip_SynchronizeViews;
            contextMenuItem.IconBrushResourceKey = "UIControls_IconLink";
            contextMenuItem.IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconLink.png";
            contextMenuItem.CheckedStateIconBrushResourceKey = "UIControls_IconUnlink";
            contextMenuItem.CheckedStateIconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconUnLink.png";

            mediaFrame.ContextMenuConfig.Children.Add(contextMenuItem);
        }

        #endregion Helper Methods
        /// <summary>
        /// Forwards the click to the model, which decides what the placeholder does.
        /// </summary>
        public void OnPlaceHolderClicked()
        {
            Model.OnPlaceHolderClicked();
        }


        private void OnPreviousFrame()
        {
            CurrentMediaFrame = GetPreviousFrame();
        }

        private void OnNextFrame()
        {
            CurrentMediaFrame = GetNextFrame();
        }

        /// <summary>
        /// Counts a one-based position up to the current frame and steps back one, wrapping to the
        /// last frame. With [A, B, C] and B current, the position is 2 and ElementAt(0) returns A.
        /// With A current, the position is 1 and C is returned. Without a current frame, Last() is
        /// returned, which requires at least one frame.
        /// </summary>
        private IMediaFrameViewModel GetPreviousFrame()
        {
            var indexOfCurrent = 0;

            if (CurrentMediaFrame != null)
            {
                using (var enumerator = MediaFrames.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var mediaFrameViewModel = enumerator.Current;
                        indexOfCurrent++;
                        if (mediaFrameViewModel == CurrentMediaFrame)
                            break;
                    }
                }
            }
            else
            {
                return MediaFrames.Last();
            }


            if (indexOfCurrent <= 1)
            {
                return MediaFrames.Last();
            }

            return MediaFrames.ElementAt(indexOfCurrent - 2);
        }

        /// <summary>
        /// Counts the one-based position of the current frame, which is also the zero-based index
        /// of the next frame. With [A, B, C] and B current, the position is 2 and ElementAt(2)
        /// returns C. With C current, 3 reaches the count and the method wraps to A.
        /// </summary>
        private IMediaFrameViewModel GetNextFrame()
        {
            var indexOfCurrent = 0;

            if (CurrentMediaFrame != null)
            {
                using (var enumerator = MediaFrames.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var mediaFrameViewModel = enumerator.Current;
                        indexOfCurrent++;
                        if (mediaFrameViewModel == CurrentMediaFrame)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // No current frame: Next starts from the beginning of the list; an empty list gives
                // null.
                return MediaFrames.FirstOrDefault();
            }

            if (indexOfCurrent >= MediaFrames.Count)
            {
                return MediaFrames.FirstOrDefault();
            }

            return MediaFrames.ElementAt(indexOfCurrent);
        }

        /// <summary>
        /// Notifies every frame whose media root has the event's media Guid, so several frames
        /// showing the same media are all refreshed.
        /// </summary>
        private void OnAnatomicRegionChanged(AnatomicRegionChangedEventArgs args)
        {
            MediaFrames.Where(frame => ((IIdentifyable)frame.Model.MediaRoot).Guid.Equals(args.MediaGuid)).ForEach(p => p.OnAnatomicRegionsChanged());
        }
    }
    #endregion [MediaCompareViewModel]
}
