/*
 * Builds a four-view endo layout: three orthogonal slice views (axial, coronal, sagittal) and one
 * 3D volume view, then keeps their state consistent through property-change attachments. The
 * constructor wires context menus, per-slice interactions and a see-through copy of the 3D
 * transfer function. InitializeSynchronization must run after construction and before
 * Uninitialize: it creates the two PropertySynchronizer fields and every listener attachment that
 * Uninitialize later tears down. Rotation requests, axis reference points, filters and focus-point
 * movement flow from whichever slice changed into the other slices and into the annotations hosted
 * by the 3D model, while the 3D transfer function swaps between the original and the see-through
 * copy during rotation or focus-point drags.
 */
namespace Evvovik.Imaging3D.Layouts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using VelnoLin.Business.MediaManagement.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
    using VelnoLin.Business.MediaManagement.Contracts.Filters;
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
    using VelnoLin.Business.MediaManagement.Interaction;
    using VelnoLin.Business.MediaManagement.TransferFunction;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Common.Contracts.ContextMenu;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.Media;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.TypeMapping;
    using Evvovik.Imaging3D.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.Sidexis.Business.Common.Tools;
    using Evvovik.Sidexis.Common.Resources.Properties;
    using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
    using IMediaFrameVol3DViewModel = VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameVol3DViewModel;

    /// <summary>
    /// Holds one view model per slice plus the 3D view, and owns the synchronizers and listener
    /// attachments that tie them together; Uninitialize undoes what InitializeSynchronization and
    /// the constructor set up.
    /// </summary>
    internal class EndoLayoutViewModel : Imaging3DLayoutViewModel<IEndoLayout>
    {
        private readonly ILoggerService _loggerService;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        /// <summary>
        /// Factor applied to every control point's alpha when the see-through transfer function is
        /// built; fixed at 0.15 in the constructor.
        /// </summary>
        private readonly double _volumeTransparencyMultiplier;
        private readonly OwsEventAggregator _eventAggregator;

        /// <summary>
        /// The 3D model's transfer function as last chosen outside this class; it is what the 3D
        /// view returns to when a rotation or focus-point drag ends.
        /// </summary>
        private ITransferFunctionModel _originalTransferFunctionModel;
        /// <summary>
        /// See-through variant of _originalTransferFunctionModel, rebuilt whenever the original is
        /// replaced; shown in the 3D view only while a slice is rotating or its focus point is
        /// moving.
        /// </summary>
        private ITransferFunctionModel _endoTransferFunctionModel;
        /// <summary>
        /// Created in InitializeSynchronization with Brightness, Contrast and Gamma and the three
        /// slice models only; the 3D model is not added to it.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _brightnessContrastGammaSynchronizer;
        /// <summary>
        /// Created in InitializeSynchronization with FocusPoint and all four models, including the
        /// 3D one.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;

        public EndoLayoutViewModel(IEndoLayout endoLayout, INotifyPropertyChangedListener notifyPropertyChangedListener, ILoggerService loggerService, OwsEventAggregator eventAggregator,
            ISidexisMediaFrameSliceViewModel axialSliceViewModel, ISidexisMediaFrameSliceViewModel coronalSliceViewModel, ISidexisMediaFrameSliceViewModel sagittalSliceViewModel, ISidexisMediaFrameVol3DViewModel perspective3DViewModel)
            : base(endoLayout, notifyPropertyChangedListener)
        {
            AxialSliceVolume = axialSliceViewModel;
            CoronalSliceVolume = coronalSliceViewModel;
            SagittalSliceVolume = sagittalSliceViewModel;
            Perspective3DVolume = perspective3DViewModel;
            // The same 3D view model serves as both Perspective3DVolume and Endo3DVolume, so the
            // two names refer to one object.
            Endo3DVolume = perspective3DViewModel;

            // The reset-rotations menu item is added to all four views, including the 3D one, and
            // every copy resets the three slices together.
            AddSliceRotationResetToContextMenu(AxialEndoSliceVolume);
            AddSliceRotationResetToContextMenu(CoronalSliceVolume);
            AddSliceRotationResetToContextMenu(SagittalSliceVolume);
            AddSliceRotationResetToContextMenu(Endo3DVolume);

            // Each slice model gets its own EndoLayoutInteraction here; the 3D view gets none, and
            // UninitializeAllEndoInteractions undoes only these three.
            InitializeAllEndoInteractions();

            _loggerService = loggerService;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _eventAggregator = eventAggregator;

            // MediaFrameVol3DModel reads Endo3DVolume.Model, so this capture must come after
            // Endo3DVolume is assigned above.
            _originalTransferFunctionModel = MediaFrameVol3DModel.TransferFunction;
            // Must be set before AdjustEndoTransferfunctionTransparency runs; with the field still
            // at its default of 0 every alpha would come out as 0.
            _volumeTransparencyMultiplier = 0.15;

            AdjustEndoTransferfunctionTransparency();

            // Subscribed with a method group so Uninitialize can unsubscribe the same delegate.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Subscribe(
                OnFocusPointLineThicknessChanged);
        }

        /// <summary>
        /// Re-types AxialSliceVolume with 'as', so it yields null rather than throwing if the
        /// stored view model is not an ISidexisMediaFrameSliceViewModel.
        /// </summary>
        public ISidexisMediaFrameSliceViewModel AxialEndoSliceVolume => AxialSliceVolume as ISidexisMediaFrameSliceViewModel;

        public ISidexisMediaFrameSliceViewModel CoronalSliceVolume { get; }

        public ISidexisMediaFrameSliceViewModel SagittalSliceVolume { get; }

        public ISidexisMediaFrameVol3DViewModel Endo3DVolume { get; }

        /// <summary>
        /// Re-evaluated on every access, so it always reflects the current Model of Endo3DVolume.
        /// </summary>
        protected IMediaFrameVol3DModel MediaFrameVol3DModel => Endo3DVolume.Model;

        /// <summary>
        /// Requires that InitializeSynchronization has run; otherwise both synchronizer fields are
        /// still null when they are dereferenced below.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            UninitializeAllEndoInteractions();

            // Properties are removed before the models, the mirror of the add order in
            // InitializeSynchronization; the 3D model is removed here because it was added to this
            // synchronizer.
            _focusPointSynchronizer.RemoveSyncProperty(mediaFrame => mediaFrame.FocusPoint);
            _focusPointSynchronizer.Remove(AxialSliceVolume.Model);
            _focusPointSynchronizer.Remove(Endo3DVolume.Model);
            _focusPointSynchronizer.Remove(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Remove(SagittalSliceVolume.Model);
            _focusPointSynchronizer = null;

            _brightnessContrastGammaSynchronizer.RemoveSyncProperty(mediaFrame => mediaFrame.Brightness);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty(mediaFrame => mediaFrame.Contrast);
            _brightnessContrastGammaSynchronizer.RemoveSyncProperty(mediaFrame => mediaFrame.Gamma);
            // Only the three slice models are removed because the 3D model was never added to the
            // brightness, contrast and gamma synchronizer.
            _brightnessContrastGammaSynchronizer.Remove(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Remove(SagittalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer = null;

            // Drops every Attach made through this listener in this class, which covers all the
            // rotation, annotation, filter, focus-point, transfer-function and highlight handlers
            // in one call.
            _notifyPropertyChangedListener.DetachAll();

            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Unsubscribe(OnFocusPointLineThicknessChanged);
        }

        /// <summary>
        /// Sets up all cross-view synchronization and must be called once after construction;
        /// Uninitialize relies on the objects created here.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _brightnessContrastGammaSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _brightnessContrastGammaSynchronizer.AddSyncProperty(mediaFrame => mediaFrame.Brightness);
            _brightnessContrastGammaSynchronizer.AddSyncProperty(mediaFrame => mediaFrame.Contrast);
            _brightnessContrastGammaSynchronizer.AddSyncProperty(mediaFrame => mediaFrame.Gamma);

            _brightnessContrastGammaSynchronizer.Add(AxialSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(CoronalSliceVolume.Model);
            _brightnessContrastGammaSynchronizer.Add(SagittalSliceVolume.Model);

            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _focusPointSynchronizer.AddSyncProperty(mediaFrame => mediaFrame.FocusPoint);

            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(CoronalSliceVolume.Model);
            _focusPointSynchronizer.Add(SagittalSliceVolume.Model);
            _focusPointSynchronizer.Add(Endo3DVolume.Model);

            // Annotation synchronization is set up first so the axis annotations in the 3D host
            // already hold positions when rotation and focus-point handlers start firing.
            Synchronize3DFrameWithSliceFrames();

            SynchronizeSliceMediaFrames((ISidexisMediaFrameSlice) AxialSliceVolume.Model, (ISidexisMediaFrameSlice) CoronalSliceVolume.Model, (ISidexisMediaFrameSlice) SagittalSliceVolume.Model);

            // Reruns the rectangle highlighting in the 3D view whenever the layout's
            // CurrentMediaFrame changes.
            _notifyPropertyChangedListener.Attach<IMediaFrameViewModelVolProjection>(this, () => CurrentMediaFrame, () => HighlightCurrentMediaFrameIn3DView());

            SynchronizeFocusPointInCanvasPositions(AxialEndoSliceVolume, CoronalSliceVolume, SagittalSliceVolume);

            // Tracks outside changes to the 3D transfer function so the see-through variant can be
            // rebuilt from the new one; the handler ignores the swaps this class makes itself.
            _notifyPropertyChangedListener.Attach(MediaFrameVol3DModel, () => MediaFrameVol3DModel.TransferFunction, UpdateEndoOnTransferFunctionChanges);

#pragma warning disable MVVM004
            SynchronizeVolumeTransparency((ISidexisMediaFrameSlice) AxialSliceVolume.Model, (ISidexisMediaFrameSlice) CoronalSliceVolume.Model, (ISidexisMediaFrameSlice) SagittalSliceVolume.Model);
#pragma warning restore MVVM004

            SynchronizeFilters();

            // Runs last, after both synchronizers exist, and aligns the axial and 3D models to the
            // coronal focus point position.
            AxialSliceVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
            Endo3DVolume.Model.SetPosition(CoronalSliceVolume.FocusPoint.Position);
        }

        /// <summary>
        /// Each slice's RotationSynchroRequest is turned into AxisRotationRequests on the other two
        /// slices by the matching SynchronizeXEndoRotation handler.
        /// </summary>
        protected void SynchronizeEndoRotations(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            _notifyPropertyChangedListener.Attach(axial, () => axial.RotationSynchroRequest, () => SynchronizeAxialEndoRotation(axial, coronal, sagittal));

            _notifyPropertyChangedListener.Attach(coronal, () => coronal.RotationSynchroRequest, () => SynchronizeKoronalEndoRotation(axial, coronal, sagittal));

            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.RotationSynchroRequest, () => SynchronizeSagittalEndoRotation(axial, coronal, sagittal));
        }

        /// <summary>
        /// The three annotations are looked up once here and captured by the handlers, so an
        /// annotation missing at this point stays null in its handler, which then keeps returning
        /// early. Ends with one immediate update so the annotations start out consistent.
        /// </summary>
        protected void InitializeSynchronizationOfAxisAnnotations(IAnnotationHost annotationHost, ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            var axialAxisAnnotation = annotationHost.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == axial.Guid);
            var coronalAxisAnnotation = annotationHost.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == coronal.Guid);
            var sagittalAxisAnnotation = annotationHost.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == sagittal.Guid);

            // A change on one slice repositions the axis annotations of the other two slices; the
            // changed slice's own annotation is not passed in.
            _notifyPropertyChangedListener.Attach(axial, () => axial.AxisReferencePoint, () => UpdateOnAxialReferencePointChanged(axial, coronal, sagittal, coronalAxisAnnotation, sagittalAxisAnnotation));

            _notifyPropertyChangedListener.Attach(coronal, () => coronal.AxisReferencePoint, () => UpdateOnKoronalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, sagittalAxisAnnotation));

            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.AxisReferencePoint, () => UpdateOnSagittalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, coronalAxisAnnotation));

            SynchronizeAxisAnnotations(annotationHost, axial, coronal, sagittal);
        }

        /// <summary>
        /// Performs a one-off update of all three axis annotations with fresh lookups from the
        /// host; used at initialization and after a rotation reset.
        /// </summary>
        protected void SynchronizeAxisAnnotations(IAnnotationHost annotationHost, ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            var axialAxisAnnotation = annotationHost.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == axial.Guid);
            var coronalAxisAnnotation = annotationHost.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == coronal.Guid);
            var sagittalAxisAnnotation = annotationHost.Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == sagittal.Guid);

            UpdateOnAxialReferencePointChanged(axial, coronal, sagittal, coronalAxisAnnotation, sagittalAxisAnnotation);
            UpdateOnKoronalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, sagittalAxisAnnotation);
            UpdateOnSagittalReferencePointChanged(axial, coronal, sagittal, axialAxisAnnotation, coronalAxisAnnotation);
        }

        /// <summary>
        /// Returns the four view models in the order axial, 3D, coronal, sagittal.
        /// </summary>
        protected override IEnumerable<IMediaFrameViewModelVolProjection> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModelVolProjection>
                   {
                       AxialSliceVolume,
                       Endo3DVolume,
                       CoronalSliceVolume,
                       SagittalSliceVolume
                   };
        }

        /// <summary>
        /// Installs a fresh EndoLayoutInteraction on the slice model; no reference is kept, and
        /// UninitializeEndoInteraction reads it back from the model's Interaction property.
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
        /// Reads the interaction back from the model with 'as'; if Interaction has since been
        /// replaced by a different type, null is passed to DeregisterEndoInteractionCallbacks.
        /// </summary>
        private void UninitializeEndoInteraction(ISidexisMediaFrameSliceViewModel sliceViewModel)
        {
            var sidexisMediaFrameSlice = sliceViewModel.Model as ISidexisMediaFrameSlice;
            sidexisMediaFrameSlice.DeregisterEndoInteractionCallbacks(sidexisMediaFrameSlice.Interaction as EndoLayoutInteraction);
        }

        private void UninitializeAllEndoInteractions()
        {
            UninitializeEndoInteraction(AxialEndoSliceVolume);
            UninitializeEndoInteraction(CoronalSliceVolume);
            UninitializeEndoInteraction(SagittalSliceVolume);
        }

        /// <summary>
        /// Builds a new transfer function with the same control point values and RGB colours,
        /// scaling only alpha. For example, an alpha of 200 becomes 200 * 0.15 = 30, and 255
        /// becomes 38.25, which the byte cast truncates to 38.
        /// </summary>
        private void AdjustEndoTransferfunctionTransparency()
        {
            _endoTransferFunctionModel = new TransferFunctionModel("EndoTransparent",
                _originalTransferFunctionModel.ControlPoints.Select(cp =>
                    new ControlPointModel(cp.Value, Color.FromArgb((byte) (cp.Color.A * _volumeTransparencyMultiplier), cp.Color.R, cp.Color.G, cp.Color.B), 0)));
        }

        /// <summary>
        /// Appends a context menu item that can always execute and, when run, resets the rotations
        /// of all three slices.
        /// </summary>
        private void AddSliceRotationResetToContextMenu(IMediaFrameViewModel frameViewModel)
        {
            var contextMenuCollection = frameViewModel.ContextMenuConfig.Children;

            var item = new ContextMenuItem(null, parameter => ResetAllMFRotations(), parameter => CanExecuteAlways(), null, null, null, null)
                       {
                           Text = Evvovik.Sidexis.Common.Resources.Properties.Resources.ContextMenu_ResetSliceRotations,
                           Tooltip = Resources.ToolTip_ResetSliceRotations,
                           DisabledStateTooltip = Resources.ToolTip_ResetSliceRotations_Disabled,
                           IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconResetAll.png",
                           IconBrushResourceKey = "UIControls_IconResetAll"
                       };
            contextMenuCollection.Add(item);
        }

        /// <summary>
        /// Each EffectiveSlice is replaced by a copy of its Slice before ResetSliceRotation runs,
        /// so the effective geometry matches the stored slice. The axis annotations are then
        /// recomputed from the new geometry, because no AxisReferencePoint change may fire to do
        /// it.
        /// </summary>
        private void ResetAllMFRotations()
        {
            AxialSliceVolume.EffectiveSlice = AxialSliceVolume.Slice.Copy();
            CoronalSliceVolume.EffectiveSlice = CoronalSliceVolume.Slice.Copy();
            SagittalSliceVolume.EffectiveSlice = SagittalSliceVolume.Slice.Copy();

            AxialEndoSliceVolume.ResetSliceRotation();
            CoronalSliceVolume.ResetSliceRotation();
            SagittalSliceVolume.ResetSliceRotation();

            SynchronizeAxisAnnotations(Endo3DVolume.Model as IAnnotationHost,
                AxialSliceVolume.Model as ISidexisMediaFrameSlice,
                CoronalSliceVolume.Model as ISidexisMediaFrameSlice,
                SagittalSliceVolume.Model as ISidexisMediaFrameSlice);
        }

        /// <summary>
        /// Filters propagate in a ring: an axial change updates coronal, coronal updates sagittal,
        /// and sagittal updates axial.
        /// </summary>
        private void SynchronizeFilters()
        {
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, mediaFrame => mediaFrame.Filters, () => UpdateFilters(AxialSliceVolume.Model, CoronalSliceVolume.Model));
            _notifyPropertyChangedListener.Attach(CoronalSliceVolume.Model, mediaFrame => mediaFrame.Filters, () => UpdateFilters(CoronalSliceVolume.Model, SagittalSliceVolume.Model));
            _notifyPropertyChangedListener.Attach(SagittalSliceVolume.Model, mediaFrame => mediaFrame.Filters, () => UpdateFilters(SagittalSliceVolume.Model, AxialSliceVolume.Model));
        }

        /// <summary>
        /// The canvas position depends on the focus point and on the view mapping, so it is
        /// recomputed whenever FocusPoint, Zoom, Width, Model.Height or Model.Panning changes on a
        /// slice.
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
        /// Links the 3D model's annotations to the three slice models: rectangle annotations for
        /// all three slices, then the axis annotations and their change handlers.
        /// </summary>
        private void Synchronize3DFrameWithSliceFrames()
        {
            SynchronizeRectangleAnnotations(Endo3DVolume.Model as IAnnotationHost, new IMediaFrameVolSliceProjection[] { AxialSliceVolume.Model, CoronalSliceVolume.Model, SagittalSliceVolume.Model });
            InitializeSynchronizationOfAxisAnnotations(Endo3DVolume.Model as IAnnotationHost, (ISidexisMediaFrameSlice) AxialSliceVolume.Model, (ISidexisMediaFrameSlice) CoronalSliceVolume.Model, (ISidexisMediaFrameSlice) SagittalSliceVolume.Model);
        }

        /// <summary>
        /// Rotation requests and rotation-finished signals are wired for the same three slices, in
        /// that order.
        /// </summary>
        private void SynchronizeSliceMediaFrames(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            SynchronizeEndoRotations(axial, coronal, sagittal);
            SynchronizeEndoRotationFinishedSignals(axial, coronal, sagittal);
        }

        /// <summary>
        /// Converts the focus point in two steps, from patient coordinates to projection
        /// coordinates and then to content coordinates, and stores the result on the view model.
        /// Models that are not ISidexisMediaFrameSlice are skipped without change.
        /// </summary>
        private void UpdateFocusPointInCanvas(ISidexisMediaFrameSliceViewModel mediaFrame)
        {
            if (!(mediaFrame.Model is ISidexisMediaFrameSlice sidexisMediaFrameSlice))
            {
                return;
            }

            var focusPointInPatient = mediaFrame.FocusPoint.Position;
            var focusPointInProjection = sidexisMediaFrameSlice.PatientToProjection(focusPointInPatient);
            var focusPointInCanvas = sidexisMediaFrameSlice.ProjectionToContent(focusPointInProjection);

            mediaFrame.FocusPointInCanvas = focusPointInCanvas;
        }

        /// <summary>
        /// Both checks use reference equality on the interface type. If the new function is the
        /// see-through or the original one, this class set it during a rotation or drag swap and
        /// nothing is rebuilt. Any other instance is treated as a new original, and its see-through
        /// copy is regenerated.
        /// </summary>
        private void UpdateEndoOnTransferFunctionChanges()
        {
            if(_endoTransferFunctionModel == MediaFrameVol3DModel.TransferFunction)
            {
                return;
            }

            if (_originalTransferFunctionModel == MediaFrameVol3DModel.TransferFunction)
            {
                return;
            }

            // From here on, rotations and focus-point drags restore this new function when they
            // end.
            _originalTransferFunctionModel = MediaFrameVol3DModel.TransferFunction;

            AdjustEndoTransferfunctionTransparency();
        }

        /// <summary>
        /// Watches two ongoing-flags on each slice; each flag change switches the 3D view between
        /// the see-through and the original transfer function.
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
        /// Shows the see-through function while the given slice rotates and restores the original
        /// when its flag clears. The last flag change wins, so a flag clearing on one slice
        /// restores the original even if another slice's flag is still set.
        /// </summary>
        private void AdjustVolumeTransparencyWhileRotating(ISidexisMediaFrameSlice activeMediaFrame)
        {
            MediaFrameVol3DModel.TransferFunction = activeMediaFrame.IsAxisRotationOngoing ? _endoTransferFunctionModel : _originalTransferFunctionModel;
        }

        /// <summary>
        /// Same swap as during rotation, driven by the focus-point movement flag of the given
        /// slice.
        /// </summary>
        private void AdjustVolumeTransparencyWhileMovingFocusPoint(ISidexisMediaFrameSlice activeMediaFrame)
        {
            MediaFrameVol3DModel.TransferFunction = activeMediaFrame.IsFocusPointMovementOngoing ? _endoTransferFunctionModel : _originalTransferFunctionModel;
        }

        /// <summary>
        /// Looks up the 3D host's rectangle-and-axis annotation for each slice by the slice model's
        /// Guid and highlights only the annotation of the current frame.
        /// </summary>
        private void HighlightCurrentMediaFrameIn3DView()
        {
            var axialAxisAnnotation = ((IMediaFrameViewModel) Endo3DVolume).Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == AxialEndoSliceVolume.Model.Guid);
            var coronalAxisAnnotation = ((IMediaFrameViewModel) Endo3DVolume).Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == CoronalSliceVolume.Model.Guid);
            var sagittalAxisAnnotation = ((IMediaFrameViewModel) Endo3DVolume).Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == SagittalSliceVolume.Model.Guid);

            // For a slice frame, the other two rectangles are cleared and the current one is
            // highlighted further down; the current slice's own rectangle is not cleared first.
            if (CurrentMediaFrame == AxialEndoSliceVolume)
            {
                coronalAxisAnnotation?.HighlightRectangle(false);
                sagittalAxisAnnotation?.HighlightRectangle(false);
            }
            else if (CurrentMediaFrame == CoronalSliceVolume)
            {
                axialAxisAnnotation?.HighlightRectangle(false);
                sagittalAxisAnnotation?.HighlightRectangle(false);
            }
            else if (CurrentMediaFrame == SagittalSliceVolume)
            {
                axialAxisAnnotation?.HighlightRectangle(false);
                coronalAxisAnnotation?.HighlightRectangle(false);
            }
            else if (CurrentMediaFrame == Endo3DVolume)
            {
                // When the 3D view is current, all three rectangles are cleared and none is
                // highlighted, so the method returns before the lookup below.
                axialAxisAnnotation?.HighlightRectangle(false);
                coronalAxisAnnotation?.HighlightRectangle(false);
                sagittalAxisAnnotation?.HighlightRectangle(false);
                return;
            }

            // Matches the current frame's model Guid against the annotations; no match leaves
            // every highlight unchanged.
            var currentMediaFrameAnnotation = ((IMediaFrameViewModel) Endo3DVolume).Annotations.OfType<RectangleAndAxisAnnotationModel>().FirstOrDefault(annotation => annotation.MediaFrameSliceGuid == CurrentMediaFrame.Model.Guid);

            if (currentMediaFrameAnnotation != null)
            {
                currentMediaFrameAnnotation.HighlightRectangle(true);
            }
        }

        /// <summary>
        /// Returns the signed distance of the current axis position from the reference point along
        /// the unit normal of the current slice plane, the normalized cross product U × V. Example:
        /// U = (1,0,0), V = (0,1,0) gives the normal (0,0,1); current (2,3,5) minus reference
        /// (2,3,1) is (0,0,4), so the movement is 4. Swapping U and V flips the sign.
        /// </summary>
        private double CalculateAxisMovement(Vector3D currentSliceU, Vector3D currentSliceV, Point3D axisPositionOfCurrentSlice, Point3D axisPositionOfReferenceSlice)
        {
            var normalOfCurrentSlice = Vector3D.CrossProduct(currentSliceU, currentSliceV);
            normalOfCurrentSlice.Normalize();

            var positionToPositionVector = axisPositionOfCurrentSlice - axisPositionOfReferenceSlice;

            var axisMovement = Vector3D.DotProduct(positionToPositionVector, normalOfCurrentSlice);

            return axisMovement;
        }

        /// <summary>
        /// Runs when the axial reference point changes and needs both the coronal and sagittal
        /// annotations; if either is null, neither is updated.
        /// </summary>
        private void UpdateOnAxialReferencePointChanged(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal, RectangleAndAxisAnnotationModel coronalAxisAnnotation, RectangleAndAxisAnnotationModel sagittalAxisAnnotation)
        {
            if (coronalAxisAnnotation == null)
            {
                return;
            }

            if (sagittalAxisAnnotation == null)
            {
                return;
            }

            // The coronal axis is placed from the axial and sagittal reference points along the
            // axial U direction, and its offset is measured against the axial reference point
            // along the coronal normal.
            coronalAxisAnnotation.UpdateAxisPosition(axial.AxisReferencePoint, sagittal.AxisReferencePoint, axial.EffectiveSlice.U);
            coronalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(coronal.EffectiveSlice.U, coronal.EffectiveSlice.V, coronalAxisAnnotation.AxisPosition, axial.AxisReferencePoint);

            // The sagittal axis is placed from the axial and coronal reference points along the
            // axial V direction, and its offset is measured against the coronal reference point.
            sagittalAxisAnnotation.UpdateAxisPosition(axial.AxisReferencePoint, coronal.AxisReferencePoint, axial.EffectiveSlice.V);
            sagittalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(sagittal.EffectiveSlice.U, sagittal.EffectiveSlice.V, sagittalAxisAnnotation.AxisPosition, coronal.AxisReferencePoint);
        }

        /// <summary>
        /// Mirror of the axial handler for a coronal change: the axial and sagittal annotations are
        /// placed from the coronal reference point and the coronal U and V directions.
        /// </summary>
        private void UpdateOnKoronalReferencePointChanged(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal, RectangleAndAxisAnnotationModel axialAxisAnnotation, RectangleAndAxisAnnotationModel sagittalAxisAnnotation)
        {
            if (axialAxisAnnotation == null)
            {
                return;
            }

            if (sagittalAxisAnnotation == null)
            {
                return;
            }

            axialAxisAnnotation.UpdateAxisPosition(coronal.AxisReferencePoint, sagittal.AxisReferencePoint, coronal.EffectiveSlice.U);
            axialAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(axial.EffectiveSlice.U, axial.EffectiveSlice.V, axialAxisAnnotation.AxisPosition, sagittal.AxisReferencePoint);

            sagittalAxisAnnotation.UpdateAxisPosition(coronal.AxisReferencePoint, axial.AxisReferencePoint, coronal.EffectiveSlice.V);
            sagittalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(sagittal.EffectiveSlice.U, sagittal.EffectiveSlice.V, sagittalAxisAnnotation.AxisPosition, coronal.AxisReferencePoint);
        }

        /// <summary>
        /// Mirror for a sagittal change: the axial and coronal annotations are placed from the
        /// sagittal reference point and the sagittal U and V directions.
        /// </summary>
        private void UpdateOnSagittalReferencePointChanged(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal, RectangleAndAxisAnnotationModel axialAxisAnnotation, RectangleAndAxisAnnotationModel coronalAxisAnnotation)
        {
            if (axialAxisAnnotation == null)
            {
                return;
            }

            if (coronalAxisAnnotation == null)
            {
                return;
            }

            axialAxisAnnotation.UpdateAxisPosition(sagittal.AxisReferencePoint, coronal.AxisReferencePoint, sagittal.EffectiveSlice.U);
            axialAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(axial.EffectiveSlice.U, axial.EffectiveSlice.V, axialAxisAnnotation.AxisPosition, sagittal.AxisReferencePoint);

            coronalAxisAnnotation.UpdateAxisPosition(sagittal.AxisReferencePoint, axial.AxisReferencePoint, sagittal.EffectiveSlice.V);
            coronalAxisAnnotation.AxisMovementAlongNormal = CalculateAxisMovement(coronal.EffectiveSlice.U, coronal.EffectiveSlice.V, coronalAxisAnnotation.AxisPosition, axial.AxisReferencePoint);
        }

        /// <summary>
        /// Only requests marked IsInternal are forwarded, and the forwarded requests are built with
        /// the third argument set to true. A rotation about axial U by angle a becomes coronal U by
        /// a and sagittal W by -a; for a = 10, coronal turns +10 and sagittal -10. Requests about
        /// any axis other than U or V are not forwarded.
        /// </summary>
        private void SynchronizeAxialEndoRotation(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            if (!axial.RotationSynchroRequest.IsInternal)
            {
                return;
            }

            if (axial.RotationSynchroRequest.RotationAxis == RotationAxis.U)
            {
                coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.U, axial.RotationSynchroRequest.Angle, true);
                sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.W, -axial.RotationSynchroRequest.Angle, true);
            }
            else if (axial.RotationSynchroRequest.RotationAxis == RotationAxis.V)
            {
                // An axial V rotation turns coronal about W and sagittal about U, both by the
                // negated angle.
                coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.W, -axial.RotationSynchroRequest.Angle, true);
                sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.U, -axial.RotationSynchroRequest.Angle, true);
            }
        }

        /// <summary>
        /// Coronal U by a maps to axial U by a and sagittal W by -a; coronal V by a maps to axial W
        /// and sagittal V, both by +a.
        /// </summary>
        private void SynchronizeKoronalEndoRotation(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            if (!coronal.RotationSynchroRequest.IsInternal)
            {
                return;
            }

            if (coronal.RotationSynchroRequest.RotationAxis == RotationAxis.U)
            {
                axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.U, coronal.RotationSynchroRequest.Angle, true);
                sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.W, -coronal.RotationSynchroRequest.Angle, true);
            }
            else if (coronal.RotationSynchroRequest.RotationAxis == RotationAxis.V)
            {
                axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.W, coronal.RotationSynchroRequest.Angle, true);
                sagittal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.V, coronal.RotationSynchroRequest.Angle, true);
            }
        }

        /// <summary>
        /// Sagittal U by a maps to axial V by -a and coronal W by +a; sagittal V by a maps to axial
        /// W and coronal V, both by +a.
        /// </summary>
        private void SynchronizeSagittalEndoRotation(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            if (!sagittal.RotationSynchroRequest.IsInternal)
            {
                return;
            }

            if (sagittal.RotationSynchroRequest.RotationAxis == RotationAxis.U)
            {
                axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.V, -sagittal.RotationSynchroRequest.Angle, true);
                coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.W, sagittal.RotationSynchroRequest.Angle, true);
            }
            else if (sagittal.RotationSynchroRequest.RotationAxis == RotationAxis.V)
            {
                axial.AxisRotationRequest = new AxisRotationRequest(RotationAxis.W, sagittal.RotationSynchroRequest.Angle, true);
                coronal.AxisRotationRequest = new AxisRotationRequest(RotationAxis.V, sagittal.RotationSynchroRequest.Angle, true);
            }
        }

        /// <summary>
        /// Applies the new thickness to the three slice views only; the 3D view is not updated.
        /// </summary>
        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            var focusPointLineThickness = focusPointLineThicknessChangedEventArgs.NewValue;

            UpdateFocusPointAnnotationLineThickness(AxialSliceVolume, focusPointLineThickness);
            UpdateFocusPointAnnotationLineThickness(CoronalSliceVolume, focusPointLineThickness);
            UpdateFocusPointAnnotationLineThickness(SagittalSliceVolume, focusPointLineThickness);
        }

        /// <summary>
        /// Can-execute callback for the reset-rotations menu item, so the item is never disabled.
        /// </summary>
        private bool CanExecuteAlways()
        {
            return true;
        }
    }
}
