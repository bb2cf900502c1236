/*
 * Coordinates one layout made of three slice views (axial, coronal, sagittal) and one 3D volume
 * view. The constructor wires the views, adds a rotation-reset menu entry to each view, installs a
 * slice interaction on each slice, and builds a faded copy of the 3D transfer function.
 * InitializeSynchronization must be called afterwards; it registers property synchronizers and
 * change listeners. Those listeners carry rotations, axis reference points, filters, focus-point
 * canvas positions and transfer-function swaps between the views. Uninitialize undoes that wiring
 * and assumes InitializeSynchronization already ran, because it dereferences both synchronizer
 * fields without a null check.
 */
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts.Layouts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Common.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using MediaColor = System.Windows.Media.Color;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal partial class EndoLayoutViewModel : Imaging3DLayoutViewModel<IEndoLayout>, IEndoLayoutViewModel
    {
        private readonly ILoggerService _loggerService;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        /// <summary>
        /// Factor applied to every control point's alpha when the faded transfer function is built.
        /// It is fixed at 0.15 in the constructor.
        /// </summary>
        private readonly double _volumeTransparencyMultiplier;
        private readonly OwsEventAggregator _eventAggregator;

        /// <summary>
        /// The 3D view's own transfer function, restored when a rotation or focus-point drag ends.
        /// It is replaced only when the model receives a transfer function that is neither this one
        /// nor the faded copy.
        /// </summary>
        private ITransferFunctionModel _originalTransferFunctionModel;
        /// <summary>
        /// Faded copy of the original transfer function, derived from
        /// _originalTransferFunctionModel. It is shown in the 3D view while a slice rotation or
        /// focus-point drag is ongoing.
        /// </summary>
        private ITransferFunctionModel _endoTransferFunctionModel;

        /// <summary>
        /// Created in InitializeSynchronization over the three slice models only; the 3D model is
        /// never added to it.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _brightnessContrastGammaSynchronizer;
        /// <summary>
        /// Created in InitializeSynchronization over all four models, so the focus point is
        /// registered for the 3D view as well as the slices.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;

        /// <summary>
        /// Base-class AxialSliceVolume viewed through the slice interface via an as-cast. It is
        /// null if the assigned view model does not implement that interface.
        /// </summary>
        public ISidexisMediaFrameSliceViewModel AxialEndoSliceVolume => AxialSliceVolume as ISidexisMediaFrameSliceViewModel;
        public ISidexisMediaFrameSliceViewModel CoronalSliceVolume { get; }
        public ISidexisMediaFrameSliceViewModel SagittalSliceVolume { get; }
        public ISidexisMediaFrameVol3DViewModel Endo3DVolume { get; }
        /// <summary>
        /// Shortcut to the 3D model whose TransferFunction this class swaps and observes.
        /// </summary>
        protected IMediaFrameVol3DModel MediaFrameVol3DModel => Endo3DVolume.Model;

        public EndoLayoutViewModel(
            IEndoLayout endoLayout,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            ILoggerService loggerService,
            OwsEventAggregator eventAggregator,
            ISidexisMediaFrameSliceViewModel axialSliceViewModel,
            ISidexisMediaFrameSliceViewModel coronalSliceViewModel,
            ISidexisMediaFrameSliceViewModel sagittalSliceViewModel,
            ISidexisMediaFrameVol3DViewModel perspective3DViewModel)
            : base(endoLayout, notifyPropertyChangedListener)
        {
            AxialSliceVolume = axialSliceViewModel;
            CoronalSliceVolume = coronalSliceViewModel;
            SagittalSliceVolume = sagittalSliceViewModel;

            // The same view model fills both the base Perspective3DVolume slot and Endo3DVolume,
            // so both names refer to one object.
            Perspective3DVolume = perspective3DViewModel;
            Endo3DVolume = perspective3DViewModel;

            AddSliceRotationResetToContextMenu(AxialEndoSliceVolume);
            AddSliceRotationResetToContextMenu(CoronalSliceVolume);
            AddSliceRotationResetToContextMenu(SagittalSliceVolume);
            AddSliceRotationResetToContextMenu(Endo3DVolume);

            // Runs before the logger, listener and aggregator fields are assigned. It only touches
            // the slice models, so it needs none of those fields.
            InitializeAllEndoInteractions();

            _loggerService = loggerService;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _eventAggregator = eventAggregator;

            // Captured before the multiplier is set, but the faded copy is built only afterwards.
            _originalTransferFunctionModel = MediaFrameVol3DModel.TransferFunction;
            // Must be set before AdjustEndoTransferfunctionTransparency runs. Until this line the
            // field is 0, and every alpha would scale to 0.
            _volumeTransparencyMultiplier = 0.15;

            AdjustEndoTransferfunctionTransparency();
            // Handler is marshalled to the UI thread, and Uninitialize unsubscribes it again.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Subscribe(OnFocusPointLineThicknessChanged, OwsThreadOption.UIThread);
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            // Deregisters the callbacks of the interactions installed in the constructor.
            UninitializeAllEndoInteractions();

            // Teardown mirrors InitializeSynchronization: the sync property is removed, then each
            // model that was added, and the field is nulled.
            _focusPointSynchronizer.RemoveSyncProperty<IOwsFocusPoint>(mediaFrame => mediaFrame.FocusPoint);
            _focusPointSynchronizer.Remove(AxialSliceVolume.Model);
            _focusPointSynchronizer.Remove(Endo3DVolume.Model);
            _focusPointSynchronizer.Remove(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Remove(SagittalSliceVolume.Model);
            _focusPointSynchronizer = null;

            // The 3D model is not removed here because it was never added to this synchronizer.
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty<double>(mediaFrame => mediaFrame.Brightness);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty<double>(mediaFrame => mediaFrame.Contrast);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty<double>(mediaFrame => mediaFrame.Gamma);
            _brightnessContrastGammaSynchronizer.Remove(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(SagittalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer = null;

            // Drops every listener this layout attached, including those registered in the helper
            // methods below.
            _notifyPropertyChangedListener.DetachAll();
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Unsubscribe(OnFocusPointLineThicknessChanged);
        }

        /// <summary>
        /// Must be called once after construction and before Uninitialize. It creates both
        /// synchronizers and attaches all cross-view listeners. The final lines move the axial
        /// slice and the 3D model to the coronal view's current focus point.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _brightnessContrastGammaSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _brightnessContrastGammaSynchronizer.AddSyncProperty<double>(mediaFrame => mediaFrame.Brightness);
            _brightnessContrastGammaSynchronizer.AddSyncProperty<double>(mediaFrame => mediaFrame.Contrast);
            _brightnessContrastGammaSynchronizer.AddSyncProperty<double>(mediaFrame => mediaFrame.Gamma);
            _brightnessContrastGammaSynchronizer.Add(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(SagittalSliceVolume.Model);

            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _focusPointSynchronizer.AddSyncProperty<IOwsFocusPoint>(mediaFrame => mediaFrame.FocusPoint);
            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Add(SagittalSliceVolume.Model);
            _focusPointSynchronizer.Add(Endo3DVolume.Model);

            // Builds the rectangle and axis annotations in the 3D model first, so that later
            // annotation lookups by slice Guid can find them.
            Synchronize3DFrameWithSliceFrames();
            SynchronizeSliceMediaFrames((ISidexisMediaFrameSlice)AxialSliceVolume.Model, (ISidexisMediaFrameSlice)CoronalSliceVolume.Model, (ISidexisMediaFrameSlice)SagittalSliceVolume.Model);
            // Re-evaluates rectangle highlighting in the 3D view whenever the active media frame
            // changes.
            _notifyPropertyChangedListener.Attach(this, () => CurrentMediaFrame, HighlightCurrentMediaFrameIn3DView);

            SynchronizeFocusPointInCanvasPositions(AxialEndoSliceVolume, CoronalSliceVolume, SagittalSliceVolume);

            // Watches the 3D model's transfer function so that a function set from outside becomes
            // the new original.
            _notifyPropertyChangedListener.Attach(MediaFrameVol3DModel, () => MediaFrameVol3DModel.TransferFunction, UpdateEndoOnTransferFunctionChanges);
            SynchronizeVolumeTransparency((ISidexisMediaFrameSlice)AxialSliceVolume.Model, (ISidexisMediaFrameSlice)CoronalSliceVolume.Model, (ISidexisMediaFrameSlice)SagittalSliceVolume.Model);

            SynchronizeFilters();

            // Aligns the axial slice and the 3D view with the coronal focus point. The focus-point
            // synchronizer registered above covers all four models.
            AxialSliceVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
            Endo3DVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
        }

        /// <summary>
        /// Links each slice's RotationSynchroRequest to a handler that turns it into
        /// AxisRotationRequests on the other two slices.
        /// </summary>
        protected void SynchronizeEndoRotations(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            _notifyPropertyChangedListener.Attach(axial, () => axial.RotationSynchroRequest, () => SynchronizeAxialEndoRotation(axial, coronal, sagittal));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.RotationSynchroRequest, () => SynchronizeKoronalEndoRotation(axial, coronal, sagittal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.RotationSynchroRequest, () => SynchronizeSagittalEndoRotation(axial, coronal, sagittal));
        }

        /// <summary>
        /// Looks up each slice's axis annotation in the host by matching MediaFrameSliceGuid; any
        /// of them may be null if no match exists. The annotations are captured once here, so the
        /// attached handlers keep using these instances. Annotations added to the host later are
        /// not seen by them. Ends with one immediate pass so that the axes are consistent before
        /// any change fires.
        /// </summary>
        protected void InitializeSynchronizationOfAxisAnnotations(IAnnotationHost annotationHost, ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            var axialAxisAnnotation = annotationHost.Annotations
                .OfType<RectangleAndAxisAnnotationModel>()
                .FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == axial.Guid);
            var coronalAxisAnnotation = annotationHost.Annotations
                .OfType<RectangleAndAxisAnnotationModel>()
                .FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == coronal.Guid);
            var sagittalAxisAnnotation = annotationHost.Annotations
                .OfType<RectangleAndAxisAnnotationModel>()
                .FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == sagittal.Guid);

            // Each handler receives the annotations of the two other slices, because a reference
            // point change in one slice moves the axes drawn for the other two.
            _notifyPropertyChangedListener.Attach(axial, () => axial.AxisReferencePoint, () => UpdateOnAxialReferencePointChanged(axial, coronal, sagittal, coronalAxisAnnotation, sagittalAxisAnnotation));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.AxisReferencePoint, () => UpdateOnKoronalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, sagittalAxisAnnotation));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.AxisReferencePoint, () => UpdateOnSagittalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, coronalAxisAnnotation));

            SynchronizeAxisAnnotations(annotationHost, axial, coronal, sagittal);
        }

        /// <summary>
        /// Runs the same three updates once, without attaching listeners, for an explicit refresh.
        /// Annotations are looked up fresh on each call.
        /// </summary>
        protected void SynchronizeAxisAnnotations(IAnnotationHost annotationHost, ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            var axialAxisAnnotation = annotationHost.Annotations
                .OfType<RectangleAndAxisAnnotationModel>()
                .FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == axial.Guid);
            var coronalAxisAnnotation = annotationHost.Annotations
                .OfType<RectangleAndAxisAnnotationModel>()
                .FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == coronal.Guid);
            var sagittalAxisAnnotation = annotationHost.Annotations
                .OfType<RectangleAndAxisAnnotationModel>()
                .FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == sagittal.Guid);

            UpdateOnAxialReferencePointChanged(axial, coronal, sagittal, coronalAxisAnnotation, sagittalAxisAnnotation);
            UpdateOnKoronalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, sagittalAxisAnnotation);
            UpdateOnSagittalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, coronalAxisAnnotation);
        }

        /// <summary>
        /// Returns the four views in the order axial, 3D, coronal, sagittal.
        /// </summary>
        protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModel>
            {
                AxialSliceVolume,
                Endo3DVolume,
                CoronalSliceVolume,
                SagittalSliceVolume
            };
        }

        /// <summary>
        /// Each slice model gets its own new interaction instance; the instances are not shared.
        /// </summary>
        private void InitializeEndoInteraction(ISidexisMediaFrameSliceViewModel sliceViewModel)
        {
            var endoInteraction = new EndoLayoutInteraction();
            sliceViewModel.Model.SetInteraction(endoInteraction);
        }

        private void InitializeAllEndoInteractions()
        {
            InitializeEndoInteraction(AxialEndoSliceVolume);
            InitializeEndoInteraction(CoronalSliceVolume);
            InitializeEndoInteraction(SagittalSliceVolume);
        }

        /// <summary>
        /// Uses the interaction currently set on the model, cast to EndoLayoutInteraction, as the
        /// target for deregistration.
        /// </summary>
        private void UninitializeEndoInteraction(ISidexisMediaFrameSliceViewModel sliceViewModel)
        {
            var mediaFrame = sliceViewModel.Model as ISidexisMediaFrameSlice;
            mediaFrame.DeregisterEndoInteractionCallbacks(mediaFrame.Interaction as EndoLayoutInteraction);
        }

        private void UninitializeAllEndoInteractions()
        {
            UninitializeEndoInteraction(AxialEndoSliceVolume);
            UninitializeEndoInteraction(CoronalSliceVolume);
            UninitializeEndoInteraction(SagittalSliceVolume);
        }

        /// <summary>
        /// Copies every control point of the original function, keeping value and RGB and scaling
        /// only the alpha. The (byte) cast truncates. For example, alpha 255 × 0.15 = 38.25 becomes
        /// 38, and alpha 100 becomes 15.
        /// </summary>
        private void AdjustEndoTransferfunctionTransparency()
        {
            this._endoTransferFunctionModel = new TransferFunctionModel("EndoTransparent", _originalTransferFunctionModel.ControlPoints.Select(cp =>
                new ControlPointModel(cp.Value, MediaColor.FromArgb((byte)(cp.Color.A * _volumeTransparencyMultiplier), cp.Color.R, cp.Color.G, cp.Color.B), 0)));
        }

        /// <summary>
        /// Every view gets the same always-enabled menu entry. In each view it resets the rotations
        /// of all three slices, not just that view's slice.
        /// </summary>
        private void AddSliceRotationResetToContextMenu(IMediaFrameViewModel frameViewModel)
        {
            frameViewModel.ContextMenuConfig.Children.Add(new ContextMenuItem(null, Resources.ContextMenu_ResetSliceRotations,
                            ResetAllMFRotations, CanExecuteAlways, Resources.ToolTip_ResetSliceRotations,
                            "Evvovik.Sidexis.Common.Resources;component/Resources/IconResetAll.png",
                            null, null, Resources.ToolTip_ResetSliceRotations_Disabled));
        }

        /// <summary>
        /// Resets each slice's EffectiveSlice to a copy of its base Slice, then clears the view
        /// rotation. The axis annotations are recomputed last, so that they read the restored
        /// effective slices. The 3D model acts as the annotation host.
        /// </summary>
        private void ResetAllMFRotations()
        {
            AxialSliceVolume.EffectiveSlice = AxialSliceVolume.Slice.Copy();
            CoronalSliceVolume.EffectiveSlice = CoronalSliceVolume.Slice.Copy();
            SagittalSliceVolume.EffectiveSlice = SagittalSliceVolume.Slice.Copy();

            AxialEndoSliceVolume.ResetSliceRotation();
            CoronalSliceVolume.ResetSliceRotation();
            SagittalSliceVolume.ResetSliceRotation();

            SynchronizeAxisAnnotations(Endo3DVolume.Model, (ISidexisMediaFrameSlice)AxialSliceVolume.Model, (ISidexisMediaFrameSlice)CoronalSliceVolume.Model, (ISidexisMediaFrameSlice)SagittalSliceVolume.Model);
        }

        /// <summary>
        /// Pairs form a cycle: axial to coronal, coronal to sagittal, sagittal to axial. A filter
        /// change in one slice is passed only to the next one in the ring by UpdateFilters.
        /// </summary>
        private void SynchronizeFilters()
        {
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, m => m.Filters, () => UpdateFilters(AxialSliceVolume.Model, CoronalSliceVolume.Model));
            _notifyPropertyChangedListener.Attach(CoronalSliceVolume.Model, m => m.Filters, () => UpdateFilters(CoronalSliceVolume.Model, SagittalSliceVolume.Model));
            _notifyPropertyChangedListener.Attach(SagittalSliceVolume.Model, m => m.Filters, () => UpdateFilters(SagittalSliceVolume.Model, AxialSliceVolume.Model));
        }

        /// <summary>
        /// Recomputes a slice's focus point position in canvas coordinates whenever something that
        /// affects the mapping changes. Those triggers are the focus point, zoom, view width, model
        /// height and panning.
        /// </summary>
        private void SynchronizeFocusPointInCanvasPositions(ISidexisMediaFrameSliceViewModel axial, ISidexisMediaFrameSliceViewModel coronal, ISidexisMediaFrameSliceViewModel sagittal)
        {
            _notifyPropertyChangedListener.Attach(axial, () => axial.FocusPoint, () => UpdateFocusPointInCanvas(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.FocusPoint, () => UpdateFocusPointInCanvas(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.FocusPoint, () => UpdateFocusPointInCanvas(sagittal));

            _notifyPropertyChangedListener.Attach(axial, () => axial.Zoom, () => UpdateFocusPointInCanvas(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.Zoom, () => UpdateFocusPointInCanvas(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.Zoom, () => UpdateFocusPointInCanvas(sagittal));

            _notifyPropertyChangedListener.Attach(axial, () => axial.Width, () => UpdateFocusPointInCanvas(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.Width, () => UpdateFocusPointInCanvas(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.Width, () => UpdateFocusPointInCanvas(sagittal));

            _notifyPropertyChangedListener.Attach(axial, () => axial.Model.Height, () => UpdateFocusPointInCanvas(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.Model.Height, () => UpdateFocusPointInCanvas(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.Model.Height, () => UpdateFocusPointInCanvas(sagittal));

            _notifyPropertyChangedListener.Attach(axial, () => axial.Model.Panning, () => UpdateFocusPointInCanvas(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.Model.Panning, () => UpdateFocusPointInCanvas(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.Model.Panning, () => UpdateFocusPointInCanvas(sagittal));
        }

        /// <summary>
        /// Both calls use the 3D model as the annotation host, so the slice rectangles and axes are
        /// drawn in the 3D view.
        /// </summary>
        private void Synchronize3DFrameWithSliceFrames()
        {
            SynchronizeRectangleAnnotations(Endo3DVolume.Model, AxialSliceVolume.Model, CoronalSliceVolume.Model, SagittalSliceVolume.Model);
            InitializeSynchronizationOfAxisAnnotations(Endo3DVolume.Model, (ISidexisMediaFrameSlice)AxialSliceVolume.Model, (ISidexisMediaFrameSlice)CoronalSliceVolume.Model, (ISidexisMediaFrameSlice)SagittalSliceVolume.Model);
        }

        /// <summary>
        /// Hooks up two kinds of signals: rotation synchronization requests and rotation-finished
        /// signals.
        /// </summary>
        private void SynchronizeSliceMediaFrames(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            SynchronizeEndoRotations(axial, coronal, sagittal);
            SynchronizeEndoRotationFinishedSignals(axial, coronal, sagittal);
        }

        /// <summary>
        /// Maps the focus point from patient coordinates to projection coordinates, then to content
        /// (canvas) coordinates. Views whose model is not a slice are left unchanged.
        /// </summary>
        private void UpdateFocusPointInCanvas(ISidexisMediaFrameSliceViewModel mediaFrame)
        {
            if (mediaFrame.Model is ISidexisMediaFrameSlice focusSlice)
            {
                var focus = focusSlice.PatientToProjection(mediaFrame.FocusPoint.Position);
                var focusInCanvas = focusSlice.ProjectionToContent(focus);
                mediaFrame.FocusPointInCanvas = focusInCanvas;
            }
        }

        /// <summary>
        /// Ignores the two functions this class swaps in itself. Without that check, setting the
        /// faded copy would become the new "original". The next faded copy would then be built from
        /// it, giving alpha × 0.15 × 0.15.
        /// </summary>
        private void UpdateEndoOnTransferFunctionChanges()
        {
            if (_endoTransferFunctionModel != MediaFrameVol3DModel.TransferFunction && _originalTransferFunctionModel != MediaFrameVol3DModel.TransferFunction)
            {
                _originalTransferFunctionModel = MediaFrameVol3DModel.TransferFunction;
                AdjustEndoTransferfunctionTransparency();
            }
        }

        /// <summary>
        /// While any slice rotates an axis or drags its focus point, the 3D view shows the faded
        /// transfer function. The original returns when that flag turns false.
        /// </summary>
        private void SynchronizeVolumeTransparency(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            _notifyPropertyChangedListener.Attach(axial, () => axial.IsAxisRotationOngoing, () => AdjustVolumeTransparencyWhileRotating(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.IsAxisRotationOngoing, () => AdjustVolumeTransparencyWhileRotating(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.IsAxisRotationOngoing, () => AdjustVolumeTransparencyWhileRotating(sagittal));

            _notifyPropertyChangedListener.Attach(axial, () => axial.IsFocusPointMovementOngoing, () => AdjustVolumeTransparencyWhileMovingFocusPoint(axial));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.IsFocusPointMovementOngoing, () => AdjustVolumeTransparencyWhileMovingFocusPoint(coronal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.IsFocusPointMovementOngoing, () => AdjustVolumeTransparencyWhileMovingFocusPoint(sagittal));
        }

        /// <summary>
        /// Only the slice whose flag changed decides the outcome. For example, when coronal
        /// rotation starts the faded copy is set, and when it ends the original is restored.
        /// </summary>
        private void AdjustVolumeTransparencyWhileRotating(ISidexisMediaFrameSlice activeMediaFrame)
        {
            MediaFrameVol3DModel.TransferFunction = activeMediaFrame.IsAxisRotationOngoing ? _endoTransferFunctionModel : _originalTransferFunctionModel;
        }

        private void AdjustVolumeTransparencyWhileMovingFocusPoint(ISidexisMediaFrameSlice activeMediaFrame)
        {
            MediaFrameVol3DModel.TransferFunction = activeMediaFrame.IsFocusPointMovementOngoing ? _endoTransferFunctionModel : _originalTransferFunctionModel;
        }

        /// <summary>
        /// Looks up the rectangle annotation of each slice in the 3D view by slice Guid. It clears
        /// the rectangles of the two slices that are not current and then highlights the current
        /// one. When the 3D view itself is current, all three are cleared and nothing is
        /// highlighted. For any other current frame nothing is cleared and only the final lookup
        /// runs.
        /// </summary>
        private void HighlightCurrentMediaFrameIn3DView()
        {
            var annotationAxial = Endo3DVolume.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == ((IMediaFrameViewModelVolSliceProjection)AxialEndoSliceVolume).Model.Guid);
            var annotationKoronal = Endo3DVolume.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == ((IMediaFrameViewModelVolSliceProjection)CoronalSliceVolume).Model.Guid);
            var annotationSagittal = Endo3DVolume.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == ((IMediaFrameViewModelVolSliceProjection)SagittalSliceVolume).Model.Guid);

            if (CurrentMediaFrame == AxialEndoSliceVolume)
            {
                annotationKoronal?.HighlightRectangle(false);
                annotationSagittal?.HighlightRectangle(false);
            }
            else if (CurrentMediaFrame == CoronalSliceVolume)
            {
                annotationAxial?.HighlightRectangle(false);
                annotationSagittal?.HighlightRectangle(false);
            }
            else if (CurrentMediaFrame == SagittalSliceVolume)
            {
                annotationAxial?.HighlightRectangle(false);
                annotationKoronal?.HighlightRectangle(false);
            }
            else if (CurrentMediaFrame == Endo3DVolume)
            {
                annotationAxial?.HighlightRectangle(false);
                annotationKoronal?.HighlightRectangle(false);
                annotationSagittal?.HighlightRectangle(false);
                return;
            }

            var annotation3DView = Endo3DVolume.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == ((IViewModel<IMediaFrameModel>)CurrentMediaFrame).Model.Guid);
            annotation3DView?.HighlightRectangle(true);
        }

        /// <summary>
        /// Returns the signed distance of the current axis position from the reference point,
        /// measured along the current slice's unit normal (U × V). Example: U=(1,0,0) and V=(0,1,0)
        /// give normal (0,0,1). Positions (2,3,5) and (2,3,1) differ by (0,0,4), so the result is
        /// 4.
        /// </summary>
        private double CalculateAxisMovement(Vector3D currentSliceU, Vector3D currentSliceV, Point3D axisPositionOfCurrentSlice, Point3D axisPositionOfReferenceSlice)
        {
            var currentSliceNormal = Vector3D.CrossProduct(currentSliceU, currentSliceV);
            currentSliceNormal.Normalize();
            var differenceVector = axisPositionOfCurrentSlice - axisPositionOfReferenceSlice;

            return Vector3D.DotProduct(differenceVector, currentSliceNormal);
        }

        /// <summary>
        /// When the axial reference point moves, the coronal and sagittal axes are repositioned and
        /// their offsets along their own normals are recalculated. Nothing happens unless both
        /// annotations were found.
        /// </summary>
        private void UpdateOnAxialReferencePointChanged(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal,
            ISidexisMediaFrameSlice sagittal, RectangleAndAxisAnnotationModel coronalAxisAnnotation, RectangleAndAxisAnnotationModel sagittalAxisAnnotation)
        {
            if ((coronalAxisAnnotation != null) && (sagittalAxisAnnotation != null))
            {
                coronalAxisAnnotation.UpdateAxisPosition(axial.AxisReferencePoint, sagittal.AxisReferencePoint, axial.EffectiveSlice.U);
                coronalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(coronal.EffectiveSlice.U, coronal.EffectiveSlice.V, coronalAxisAnnotation.AxisPosition, axial.AxisReferencePoint);

                sagittalAxisAnnotation.UpdateAxisPosition(axial.AxisReferencePoint, coronal.AxisReferencePoint, axial.EffectiveSlice.V);
                sagittalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(sagittal.EffectiveSlice.U, sagittal.EffectiveSlice.V, sagittalAxisAnnotation.AxisPosition, coronal.AxisReferencePoint);
            }
        }

        /// <summary>
        /// Coronal counterpart: repositions the axial and sagittal axes, using the coronal slice's
        /// U and V directions respectively.
        /// </summary>
        private void UpdateOnKoronalReferencePointChanged(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal,
            ISidexisMediaFrameSlice sagittal, RectangleAndAxisAnnotationModel axialAxisAnnotation, RectangleAndAxisAnnotationModel sagittalAxisAnnotation)
        {
            if ((axialAxisAnnotation == null) || (sagittalAxisAnnotation == null))
            {
                return;
            }

            axialAxisAnnotation.UpdateAxisPosition(coronal.AxisReferencePoint, sagittal.AxisReferencePoint, coronal.EffectiveSlice.U);
            axialAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(axial.EffectiveSlice.U, axial.EffectiveSlice.V, axialAxisAnnotation.AxisPosition, sagittal.AxisReferencePoint);

            sagittalAxisAnnotation.UpdateAxisPosition(coronal.AxisReferencePoint, axial.AxisReferencePoint, coronal.EffectiveSlice.V);
            sagittalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(sagittal.EffectiveSlice.U, sagittal.EffectiveSlice.V, sagittalAxisAnnotation.AxisPosition, coronal.AxisReferencePoint);
        }

        /// <summary>
        /// Sagittal counterpart: repositions the axial and coronal axes, using the sagittal slice's
        /// U and V directions respectively.
        /// </summary>
        private void UpdateOnSagittalReferencePointChanged(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal,
            ISidexisMediaFrameSlice sagittal, RectangleAndAxisAnnotationModel axialAxisAnnotation, RectangleAndAxisAnnotationModel coronalAxisAnnotation)
        {
            if ((axialAxisAnnotation == null) || (coronalAxisAnnotation == null))
            {
                return;
            }

            axialAxisAnnotation.UpdateAxisPosition(sagittal.AxisReferencePoint, coronal.AxisReferencePoint, sagittal.EffectiveSlice.U);
            axialAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(axial.EffectiveSlice.U, axial.EffectiveSlice.V, axialAxisAnnotation.AxisPosition, sagittal.AxisReferencePoint);

            coronalAxisAnnotation.UpdateAxisPosition(sagittal.AxisReferencePoint, axial.AxisReferencePoint, sagittal.EffectiveSlice.V);
            coronalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(coronal.EffectiveSlice.U, coronal.EffectiveSlice.V, coronalAxisAnnotation.AxisPosition, axial.AxisReferencePoint);
        }

        /// <summary>
        /// Only requests flagged internal are forwarded, and every forwarded request is also
        /// flagged internal. Each mapping turns one slice's axis into the matching axis of the
        /// other two slices, with the signs given. For example, an axial horizontal rotation of 10
        /// gives coronal horizontal +10 and sagittal normal −10.
        /// </summary>
        private void SynchronizeAxialEndoRotation(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            if (axial.RotationSynchroRequest.IsInternal)
            {
                if (axial.RotationSynchroRequest.RotationAxis == RotationAxis.Horizontal)
                {
                    coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Horizontal, angle: axial.RotationSynchroRequest.Angle, isInternal: true);
                    sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Normal, angle: -axial.RotationSynchroRequest.Angle, isInternal: true);
                }
                else if (axial.RotationSynchroRequest.RotationAxis == RotationAxis.Vertical)
                {
                    coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Normal, angle: -axial.RotationSynchroRequest.Angle, isInternal: true);
                    sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Horizontal, angle: -axial.RotationSynchroRequest.Angle, isInternal: true);
                }
            }
        }

        /// <summary>
        /// Coronal mapping. Horizontal gives axial horizontal +angle and sagittal normal −angle.
        /// Vertical gives axial normal and sagittal vertical, both with +angle.
        /// </summary>
        private void SynchronizeKoronalEndoRotation(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            if (coronal.RotationSynchroRequest.IsInternal)
            {
                if (coronal.RotationSynchroRequest.RotationAxis == RotationAxis.Horizontal)
                {
                    axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Horizontal, angle: coronal.RotationSynchroRequest.Angle, isInternal: true);
                    sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Normal, angle: -coronal.RotationSynchroRequest.Angle, isInternal: true);
                }
                else if (coronal.RotationSynchroRequest.RotationAxis == RotationAxis.Vertical)
                {
                    axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Normal, angle: coronal.RotationSynchroRequest.Angle, isInternal: true);
                    sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Vertical, angle: coronal.RotationSynchroRequest.Angle, isInternal: true);
                }
            }
        }

        /// <summary>
        /// Sagittal mapping. Horizontal gives axial vertical −angle and coronal normal +angle.
        /// Vertical gives axial normal and coronal vertical, both with +angle.
        /// </summary>
        private void SynchronizeSagittalEndoRotation(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            if (sagittal.RotationSynchroRequest.IsInternal)
            {
                if (sagittal.RotationSynchroRequest.RotationAxis == RotationAxis.Horizontal)
                {
                    axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Vertical, angle: -sagittal.RotationSynchroRequest.Angle, isInternal: true);
                    coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Normal, angle: sagittal.RotationSynchroRequest.Angle, isInternal: true);
                }
                else if (sagittal.RotationSynchroRequest.RotationAxis == RotationAxis.Vertical)
                {
                    axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Normal, angle: sagittal.RotationSynchroRequest.Angle, isInternal: true);
                    coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.Vertical, angle: sagittal.RotationSynchroRequest.Angle, isInternal: true);
                }
            }
        }

        /// <summary>
        /// Applies the new thickness to the focus-point annotations of the three slice views; the
        /// 3D view is not updated.
        /// </summary>
        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            var newValue = focusPointLineThicknessChangedEventArgs.NewValue;
            UpdateFocusPointAnnotationLineThickness(AxialSliceVolume, newValue);
            UpdateFocusPointAnnotationLineThickness(CoronalSliceVolume, newValue);
            UpdateFocusPointAnnotationLineThickness(SagittalSliceVolume, newValue);
        }

        /// <summary>
        /// Can-execute predicate for the reset menu entry, which keeps that entry enabled at all
        /// times.
        /// </summary>
        private bool CanExecuteAlways() => true;
    }
}
