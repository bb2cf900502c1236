/*
 * Coordinates the axial, coronal, sagittal and 3D perspective frames of the MPR layout so that
 * they stay consistent with each other. The constructor stores the coronal and sagittal frames and
 * subscribes to focus-line thickness events. InitializeSynchronization must then run: it ties
 * brightness, contrast and gamma across the three slices and the focus point across all four
 * frames, wires the filter and canvas listeners, and aligns positions. Uninitialize reverses this
 * setup and depends on it having run, because it dereferences both synchronizers.
 */
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    using VelnoLin.Presentation.Model.Contracts;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using Evvovik.Sidexis.Business.Common.Tools;
    using System.Windows;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// View model of the MPR layout. </summary>
    internal class MprLayoutViewModel : Imaging3DLayoutViewModel<IMprLayout>, IMprLayoutViewModel
    {
        private readonly ILoggerService _loggerService;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        /// <summary>
        /// The aggregator is kept so that Uninitialize can remove the thickness subscription made
        /// in the constructor.
        /// </summary>
        private readonly OwsEventAggregator _eventAggregator;
        /// <summary>
        /// Created in InitializeSynchronization and set to null in Uninitialize, so it is only
        /// usable between those two calls.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _brightnessContrastGammaSynchronizer;
        /// <summary>
        /// Unlike the brightness, contrast and gamma synchronizer, this one also includes the 3D
        /// perspective model.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;

        /// <summary>
        /// Initializes a new instance of the <see cref="MprLayoutViewModel"/> class.
        /// </summary>
        /// <param name="imaging3DLayout">The imaging3DLayout.</param>
        public MprLayoutViewModel(
            IMprLayout imaging3DLayout,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            ILoggerService loggerService,
            OwsEventAggregator eventAggregator,
            IMediaFrameViewModelVolSliceProjection coronalSliceViewModel,
            IMediaFrameViewModelVolSliceProjection sagittalSliceViewModel) : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            CoronalSliceVolume = coronalSliceViewModel;
            SagittalSliceVolume = sagittalSliceViewModel;
            _loggerService = loggerService;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _eventAggregator = eventAggregator;
            // The subscription is made at construction, before InitializeSynchronization, so
            // thickness changes are applied to the slice annotations even before synchronization
            // is set up.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>()
                .Subscribe(OnFocusPointLineThicknessChanged);
        }

        /// <summary>
        /// Together with the axial and perspective frames of the base layout, these make up the
        /// four frames returned by CollectMediaFrames.
        /// </summary>
        public IMediaFrameViewModelVolSliceProjection CoronalSliceVolume { get; }
        public IMediaFrameViewModelVolSliceProjection SagittalSliceVolume { get; }

        /// <summary>
        /// The synchronized properties are registered before the models. The 3D perspective joins
        /// only the focus point group, so its brightness, contrast and gamma stay independent of
        /// the slices.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _brightnessContrastGammaSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _brightnessContrastGammaSynchronizer.AddSyncProperty<double>(m => m.Brightness);
            _brightnessContrastGammaSynchronizer.AddSyncProperty<double>(m => m.Contrast);
            _brightnessContrastGammaSynchronizer.AddSyncProperty<double>(m => m.Gamma);
            _brightnessContrastGammaSynchronizer.Add(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(SagittalSliceVolume.Model);

            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _focusPointSynchronizer.AddSyncProperty<VelnoLin.Business.MediaManagement.Contracts.BaseTypes.IOwsFocusPoint>(m => m.FocusPoint);
            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Add(SagittalSliceVolume.Model);
            _focusPointSynchronizer.Add(Perspective3DVolume.Model);

            // The perspective model is the source, and the three slice projections are the targets
            // of the rectangle annotation synchronization.
            SynchronizeRectangleAnnotations(Perspective3DVolume.Model, new IMediaFrameVolSliceProjection[] { AxialSliceVolume.Model, CoronalSliceVolume.Model, SagittalSliceVolume.Model });
            // Each slice view gets its focus marker repositioned by these listeners.
            SynchronizeFocusPointInCanvas(AxialSliceVolume);
            SynchronizeFocusPointInCanvas(CoronalSliceVolume);
            SynchronizeFocusPointInCanvas(SagittalSliceVolume);
            SynchronizeFilters();
            // Runs last, after every synchronizer and listener is attached, so the axial and 3D
            // frames start at the coronal frame's focus position.
            AxialSliceVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
            Perspective3DVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
        }

        /// <inheritdoc />
        public override void Uninitialize()
        {
            // The base teardown runs first. The synchronizers then detach each property and each
            // model that InitializeSynchronization added, and the perspective model leaves only
            // the focus point group because it joined only that one.
            base.Uninitialize();
            _focusPointSynchronizer.RemoveSyncProperty<VelnoLin.Business.MediaManagement.Contracts.BaseTypes.IOwsFocusPoint>(m => m.FocusPoint);
            _focusPointSynchronizer.Remove(AxialSliceVolume.Model);
            _focusPointSynchronizer.Remove(Perspective3DVolume.Model);
            _focusPointSynchronizer.Remove(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Remove(SagittalSliceVolume.Model);
            _focusPointSynchronizer = null;

            _brightnessContrastGammaSynchronizer.RemoveSyncProperty<double>(m => m.Brightness);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty<double>(m => m.Contrast);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty<double>(m => m.Gamma);
            _brightnessContrastGammaSynchronizer.Remove(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(SagittalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer = null;
            // Removes every listener attached through this listener, including the filter ring and
            // all five canvas triggers for each slice.
            _notifyPropertyChangedListener.DetachAll();

            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>()
                .Unsubscribe(OnFocusPointLineThicknessChanged);
        }

        /// <inheritdoc />
        protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
        {
            // The frames are returned in the order axial, perspective, coronal, sagittal.
            return new List<IMediaFrameViewModel>()
            {
                AxialSliceVolume,
                Perspective3DVolume,
                CoronalSliceVolume,
                SagittalSliceVolume,
            };
        }

        /// <summary>
        /// The three handlers form a ring: axial to coronal, coronal to sagittal, sagittal to
        /// axial. Each handler passes the changed model and the next model in the ring to
        /// UpdateFilters.
        /// </summary>
        private void SynchronizeFilters()
        {
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, i => i.Filters, () =>
            {
                UpdateFilters(AxialSliceVolume.Model, CoronalSliceVolume.Model);
            });
            _notifyPropertyChangedListener.Attach(CoronalSliceVolume.Model, i => i.Filters, () => 
            {
                UpdateFilters(CoronalSliceVolume.Model, SagittalSliceVolume.Model);
            });
            _notifyPropertyChangedListener.Attach(SagittalSliceVolume.Model, i => i.Filters, () =>
            {
                UpdateFilters(SagittalSliceVolume.Model, AxialSliceVolume.Model);
            });
        }

        /// <summary>
        /// Attaches five triggers that all recompute the focus marker: FocusPoint, Zoom and Width
        /// on the view model, and Height and Panning on its model. A change to any of them moves
        /// the marker on the canvas.
        /// </summary>
        private void SynchronizeFocusPointInCanvas(IMediaFrameViewModelVolSliceProjection mediaFrameViewModel)
        {
            // update current position of focus point rectangle if focus point changes in SIDEXIS
            _notifyPropertyChangedListener.Attach(
                mediaFrameViewModel,
                () => mediaFrameViewModel.FocusPoint,
                () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));

            // update current position of focus point rectangle if zoom changes
            _notifyPropertyChangedListener.Attach(
                mediaFrameViewModel,
                () => mediaFrameViewModel.Zoom,
                () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));

            // update current position of focus point rectangle if viewport size changes
            _notifyPropertyChangedListener.Attach(
                mediaFrameViewModel,
                () => mediaFrameViewModel.Width,
                () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));

            // Height is watched on the model, while Width is watched on the view model.
            _notifyPropertyChangedListener.Attach(
                mediaFrameViewModel,
                () => mediaFrameViewModel.Model.Height,
                () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));

            // update current position of focus point rectangle if panning is changed
            _notifyPropertyChangedListener.Attach(
                mediaFrameViewModel,
                () => mediaFrameViewModel.Model.Panning,
                () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));
        }

        /// <summary>
        /// Maps the focus point from patient coordinates to a 3D projection point, then to a 2D
        /// canvas point, and stores it in FocusPointInCanvas.
        /// </summary>
        private void UpdateFocusPointPositionInCanvas(IMediaFrameViewModelVolSliceProjection mediaFrame)
        {
            var frame = mediaFrame.Model;
            // Returns without changes when the frame has no model, so the canvas position keeps
            // its last value.
            if (frame == null) return;
            // The cast assumes that the model of a slice view model implements
            // IMediaFrameVolSliceProjection, which supplies PatientToProjection.
            Point3D focusPointInProjection = ((IMediaFrameVolSliceProjection)frame).PatientToProjection(mediaFrame.FocusPoint.Position);
            Point focusPointInCanvas = frame.ProjectionToContent(focusPointInProjection);
            mediaFrame.FocusPointInCanvas = focusPointInCanvas;
        }

        /// <summary>
        /// The new thickness is applied to the three slice frames only. The 3D perspective frame is
        /// not updated.
        /// </summary>
        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            var newFocusPointLineThickness = focusPointLineThicknessChangedEventArgs.NewValue;
            
            UpdateFocusPointAnnotationLineThickness(AxialSliceVolume, newFocusPointLineThickness);
            UpdateFocusPointAnnotationLineThickness(CoronalSliceVolume, newFocusPointLineThickness);
            UpdateFocusPointAnnotationLineThickness(SagittalSliceVolume, newFocusPointLineThickness);
        }
    }
}
