/*
 * Wires the four views of a multiplanar layout (axial, coronal and sagittal slices plus a 3D
 * perspective) so they stay in step. The constructor subscribes to line-thickness events.
 * InitializeSynchronization then links display settings, focus point, rectangle annotations,
 * filters and each slice's on-canvas focus marker. Uninitialize undoes this, so it must only run
 * after InitializeSynchronization has created both synchronizers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Imaging3D.Layouts
{
    internal class MprLayoutViewModel : Imaging3DLayoutViewModel<IMprLayout>
    {
        #region Fields

        private readonly ILoggerService _loggerService;

        /// <summary>
        /// Shared with the base class through the constructor, so its DetachAll in Uninitialize
        /// also drops attachments made through it elsewhere.
        /// </summary>
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        private readonly OwsEventAggregator _eventAggregator;

        /// <summary>
        /// Both synchronizers stay null until InitializeSynchronization runs and are set back to
        /// null in Uninitialize.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _brightnessContrastGammaSynchronizer;
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;

        #endregion Fields

        #region Constructors

        public MprLayoutViewModel
        (
            IMprLayout imaging3DLayout,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            ILoggerService loggerService,
            OwsEventAggregator eventAggregator,
            IMediaFrameViewModelVolSliceProjection coronalSliceViewModel,
            IMediaFrameViewModelVolSliceProjection sagittalSliceViewModel
        )
            : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            _loggerService = loggerService;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _eventAggregator = eventAggregator;
            // Paired with the Unsubscribe at the end of Uninitialize; without it the aggregator
            // would keep calling this instance after teardown.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Subscribe(OnFocusPointLineThicknessChanged);
            CoronalSliceVolume = coronalSliceViewModel;
            SagittalSliceVolume = sagittalSliceViewModel;
        }

        #endregion
        #region Properties

        public IMediaFrameViewModelVolSliceProjection CoronalSliceVolume { get; }

        public IMediaFrameViewModelVolSliceProjection SagittalSliceVolume { get; }

        #endregion

        /// <summary>
        /// Must run once, after the base views exist, because it dereferences the base's axial and
        /// perspective views as well as the coronal and sagittal views.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _brightnessContrastGammaSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _brightnessContrastGammaSynchronizer.AddSyncProperty(m => m.Brightness);
            _brightnessContrastGammaSynchronizer.AddSyncProperty(m => m.Contrast);
            _brightnessContrastGammaSynchronizer.AddSyncProperty(m => m.Gamma);
            // Only the three slice models share brightness, contrast and gamma; the perspective
            // model is left out.
            _brightnessContrastGammaSynchronizer.Add(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(SagittalSliceVolume.Model);

            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _focusPointSynchronizer.AddSyncProperty(m => m.FocusPoint);
            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Add(SagittalSliceVolume.Model);
            // The focus point, unlike the display settings, is also shared with the 3D perspective
            // view.
            _focusPointSynchronizer.Add(Perspective3DVolume.Model);

            SynchronizeRectangleAnnotations(Perspective3DVolume.Model, AxialSliceVolume.Model, CoronalSliceVolume.Model, SagittalSliceVolume.Model);

            // Each slice view gets its canvas marker placed here.
            SynchronizeFocusPointInCanvas(AxialSliceVolume);
            SynchronizeFocusPointInCanvas(CoronalSliceVolume);
            SynchronizeFocusPointInCanvas(SagittalSliceVolume);
            // Placed before the SetPosition calls, so every synchronizer and listener is already
            // attached if those calls raise change notifications.
            SynchronizeFilters();

            // The coronal view's focus position is the starting point: the axial and perspective
            // models are moved to it, and the focus synchronizer covers the sagittal model.
            AxialSliceVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
            Perspective3DVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
        }

        /// <summary>
        /// Throws if InitializeSynchronization never ran or Uninitialize already ran, since both
        /// synchronizer fields are null then.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();

            // Sync properties are removed before the models, the reverse of their setup order.
            _focusPointSynchronizer.RemoveSyncProperty(m => m.FocusPoint);

            _focusPointSynchronizer.Remove(AxialSliceVolume.Model);
            _focusPointSynchronizer.Remove(Perspective3DVolume.Model);
            _focusPointSynchronizer.Remove(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Remove(SagittalSliceVolume.Model);
            _focusPointSynchronizer = null;

            _brightnessContrastGammaSynchronizer.RemoveSyncProperty(m => m.Brightness);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty(m => m.Contrast);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty(m => m.Gamma);

            _brightnessContrastGammaSynchronizer.Remove(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(SagittalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer = null;

            // Removes every attachment on the shared listener in one call, covering the filter and
            // canvas attachments made in InitializeSynchronization.
            _notifyPropertyChangedListener.DetachAll();
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Unsubscribe(OnFocusPointLineThicknessChanged);
        }

        /// <summary>
        /// The frames are returned in this order: axial, perspective, coronal, sagittal.
        /// </summary>
        protected override IEnumerable<IMediaFrameViewModelVolProjection> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModelVolProjection>
            {
                AxialSliceVolume,
                Perspective3DVolume,
                CoronalSliceVolume,
                SagittalSliceVolume
            };
        }

        /// <summary>
        /// Links the slices in a ring: axial to coronal, coronal to sagittal, sagittal back to
        /// axial. A filter change on any slice calls UpdateFilters with that slice and the next one
        /// in the ring.
        /// </summary>
        private void SynchronizeFilters()
        {
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, i => i.Filters, () => UpdateFilters(AxialSliceVolume.Model, CoronalSliceVolume.Model));
            _notifyPropertyChangedListener.Attach(CoronalSliceVolume.Model, i => i.Filters, () => UpdateFilters(CoronalSliceVolume.Model, SagittalSliceVolume.Model));
            _notifyPropertyChangedListener.Attach(SagittalSliceVolume.Model, i => i.Filters, () => UpdateFilters(SagittalSliceVolume.Model, AxialSliceVolume.Model));
        }

        /// <summary>
        /// Any of five values can move the marker: the focus point, zoom, view width, model height
        /// or panning. Each change recomputes the marker for this view only.
        /// </summary>
        private void SynchronizeFocusPointInCanvas(IMediaFrameViewModelVolSliceProjection mediaFrameViewModel)
        {
            _notifyPropertyChangedListener.Attach(mediaFrameViewModel, () => mediaFrameViewModel.FocusPoint, () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));
            _notifyPropertyChangedListener.Attach(mediaFrameViewModel, () => mediaFrameViewModel.Zoom, () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));
            _notifyPropertyChangedListener.Attach(mediaFrameViewModel, () => mediaFrameViewModel.Width, () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));
            _notifyPropertyChangedListener.Attach(mediaFrameViewModel, () => mediaFrameViewModel.Model.Height, () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));
            _notifyPropertyChangedListener.Attach(mediaFrameViewModel, () => mediaFrameViewModel.Model.Panning, () => UpdateFocusPointPositionInCanvas(mediaFrameViewModel));
        }

        /// <summary>
        /// Converts the focus point in two steps, from patient coordinates to projection
        /// coordinates and then to content coordinates. The result is stored as the marker's canvas
        /// position.
        /// </summary>
        private void UpdateFocusPointPositionInCanvas(IMediaFrameViewModelVolSliceProjection mediaFrame)
        {
            var focusPoint = mediaFrame.Model.PatientToProjection(mediaFrame.FocusPoint.Position);
            var position = mediaFrame.Model.ProjectionToContent(focusPoint);
            mediaFrame.FocusPointInCanvas = position;
        }

        /// <summary>
        /// The new thickness goes to the three slice views only; the perspective view is not
        /// updated.
        /// </summary>
        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            var thickness = focusPointLineThicknessChangedEventArgs.NewValue;
            UpdateFocusPointAnnotationLineThickness(AxialSliceVolume, thickness);
            UpdateFocusPointAnnotationLineThickness(CoronalSliceVolume, thickness);
            UpdateFocusPointAnnotationLineThickness(SagittalSliceVolume, thickness);
        }
    }
}
