/*
 * Coordinates the panorama, inspector, TSA, LSA, axial slice and 3D perspective views of a volume
 * layout so they act as one linked display. InitializeSynchronization wires property synchronizers
 * that share focus point, brightness, contrast, gamma and filters between the frame models. It
 * also wires listeners that rebuild freehand curve annotations whenever the 3D focus point or the
 * panorama curve changes. A TypeMapper turns one frame's focus point into another's, converting
 * between world and ROI coordinates. Uninitialize undoes this wiring and the event subscriptions
 * made in the constructor, so it must run only after InitializeSynchronization has created both
 * synchronizers.
 */
namespace Evvovik.Imaging3D.Layouts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using VelnoLin.Business.MediaManagement.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
    using VelnoLin.Business.MediaManagement.Contracts.Extensions;
    using VelnoLin.Business.MediaManagement.Contracts.Filters;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.MediaFrame;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Tools.Domain.Core;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.TypeMapping;
    using Evvovik.Business.Filters;
    using Evvovik.Imaging3D.Contracts;
    using Evvovik.Sidexis.Business.Common.Tools;
    using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

    internal class GalaxisLayoutViewModel : Imaging3DLayoutViewModel<IGalaxisLayout>
    {
        #region Fields

        private readonly ILoggerService _loggerService;

        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly TypeMapper _mapper;
        private readonly MediaFrameVolPanoramaModel _panoramaModel;
        private readonly OwsEventAggregator _eventAggregator;
        private readonly ISplineComputationFactory _splineComputationFactory;
        /// <summary>
        /// These three fixed Guids pick out, by identity, the freehand annotations that
        /// SynchronizeFreeHandAnnotation looks up; each lookup expects exactly one match.
        /// </summary>
        private readonly Guid _panoramaAnnotationGuid = Guid.Parse("5399F528-3F63-4217-85B3-1B30E9E74407");
        private readonly Guid _coronalAnnotationGuid = Guid.Parse("F53BCD1A-9D0F-41CE-BBD1-99B5ECD092BC");
        private readonly Guid _axialPanoramaAnnotationGuid = Guid.Parse("2647A60E-F1A2-4956-81A3-B8086A2D11B8");
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;
        private PropertySynchronizer<IMediaFrameModel> _toneMappingPropertySynchronizer;
        /// <summary>
        /// Holds the inspector visibility saved when a view is maximized; null means no maximize is
        /// active, which lets the request and reset handlers pair up.
        /// </summary>
        private bool? _isInspectorVisible;

        #endregion

        #region Constructors and Destructors

        public GalaxisLayoutViewModel(IGalaxisLayout imaging3DLayout, INotifyPropertyChangedListener notifyPropertyChangedListener, ILoggerService loggerService, ISplineComputationFactory splineComputationFactory, OwsEventAggregator eventAggregator, IMediaFrameViewModelVolSliceProjection tsaViewModel, IMediaFrameViewModelVolSliceProjection lsaViewModel, IInspectableMediaFrameVolPanoramaViewModel inspectablePanoramaViewModel)
            : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            _loggerService = loggerService;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _splineComputationFactory = splineComputationFactory;
            _eventAggregator = eventAggregator;
            TsaVolume = tsaViewModel;
            LsaVolume = lsaViewModel;
            InspectablePanoramaVolume = inspectablePanoramaViewModel;

            _mapper = new TypeMapper();
            // The inversion-filter handler is attached only when the panorama model is this
            // concrete type; Uninitialize checks the same field before detaching.
            _panoramaModel = InspectablePanoramaVolume?.Model as MediaFrameVolPanoramaModel;
            if (_panoramaModel != null)
            {
                _panoramaModel.FilterAddedOrRemoved += PanoramaModelOnInversionFilterAddedOrRemoved;
            }

            // Seeds the inspector's zoom and panning from the panorama frame so both start with
            // the same view.
            InspectablePanoramaVolume.PanoramaInspector.Zoom = InspectablePanoramaVolume.Zoom;
            InspectablePanoramaVolume.PanoramaInspector.Panning = InspectablePanoramaVolume.Panning;

            CurrentFrameMaximizeCommand = new OwsUICommand(() => { }, () => true);
            ResetMaximizedFrameCommand = new OwsUICommand(() => { }, () => true);

            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Subscribe(OnFocusPointLineThicknessChanged);
            MaximizeViewRequested += OnMaximizeViewRequested;
            MaximizeViewResetRequested += OnMaximizeViewResetRequested;
        }
        #endregion

        public IOwsUICommand CurrentFrameMaximizeCommand { get; }
        public IOwsUICommand ResetMaximizedFrameCommand { get; }
        public IMediaFrameViewModelVolSliceProjection TsaVolume { get; }
        public IMediaFrameViewModelVolSliceProjection LsaVolume { get; }
        public IInspectableMediaFrameVolPanoramaViewModel InspectablePanoramaVolume { get; }
        protected override IEnumerable<IMediaFrameViewModelVolProjection> CollectMediaFrames()
        {
            // Returns five frames in this order: panorama, 3D perspective, LSA, TSA and axial
            // slice.
            return new List<IMediaFrameViewModelVolProjection>
            {
                InspectablePanoramaVolume, Perspective3DVolume, LsaVolume, TsaVolume, AxialSliceVolume
            };
        }

        private void OnMaximizeViewRequested(object sender, EventArgs e)
        {
            // A second maximize request while one is active returns early, so the visibility saved
            // by the first request is not overwritten with the forced false value.
            if (_isInspectorVisible.HasValue)
            {
                return;
            }

            // disable the inspector temporarily while a view is maximized
            _isInspectorVisible = InspectablePanoramaVolume.IsInspectorVisible;
            InspectablePanoramaVolume.IsInspectorVisible = false;
        }

        private void OnMaximizeViewResetRequested(object sender, EventArgs e)
        {
            // Does nothing unless a maximize saved a value. After restoring it, the field is
            // cleared so the next maximize saves afresh.
            if (!_isInspectorVisible.HasValue)
            {
                return;
            }

            InspectablePanoramaVolume.IsInspectorVisible = _isInspectorVisible.Value;
            _isInspectorVisible = null;
        }

        private void SynchronizeFocusPointAnnotations()
        {
            // Each call passes one frame model with the models it is paired with: LSA and TSA are
            // paired both ways, the axial slice with both of them, and the 3D perspective with TSA
            // only.
            SynchronizeRectangleAnnotations(LsaVolume.Model, new IMediaFrameVolSliceProjection[] { TsaVolume.Model });
            SynchronizeRectangleAnnotations(TsaVolume.Model, new IMediaFrameVolSliceProjection[] { LsaVolume.Model });

            SynchronizeRectangleAnnotations(AxialSliceVolume.Model, new IMediaFrameVolSliceProjection[] { TsaVolume.Model, LsaVolume.Model });

            SynchronizeRectangleAnnotations(Perspective3DVolume.Model, new IMediaFrameVolSliceProjection[] { TsaVolume.Model });
        }

        private void SynchronizeFreeHandAnnotation()
        {
            // Single throws unless exactly one freehand annotation carries each Guid, so these
            // annotations must already exist when synchronization is set up.
            IVolumeModel volume = (IVolumeModel)AxialSliceVolume.Model.Volume;
            FreeHandAnnotationModel panoramAnnotation = Perspective3DVolume.Annotations.OfType<FreeHandAnnotationModel>().Single(a => a.Guid == _panoramaAnnotationGuid);
            FreeHandAnnotationModel coronalAnnotation = Perspective3DVolume.Annotations.OfType<FreeHandAnnotationModel>().Single(a => a.Guid == _coronalAnnotationGuid);
            FreeHandAnnotationModel axialPanoramaAnnotation = AxialSliceVolume.Annotations.OfType<FreeHandAnnotationModel>().Single(a => a.Guid == _axialPanoramaAnnotationGuid);

            // The lambdas read PanoramaCurve.Thickness when they fire, not when they are attached,
            // so later curve changes are seen. Half the thickness is passed, as UpdateAnnotations
            // builds the hull from it.
            _notifyPropertyChangedListener.Attach(Perspective3DVolume.Model, m => m.FocusPoint, () => UpdateAnnotations(coronalAnnotation, panoramAnnotation, axialPanoramaAnnotation, volume.PanoramaCurve.Thickness / 2));
            _notifyPropertyChangedListener.Attach(volume, v => v.PanoramaCurve, () =>
            {
                // The spline computation is rebuilt from the new curve before the annotations are
                // updated, since UpdateAnnotations reads Model.DefaultSplineComputation.
                Model.DefaultSplineComputation = (ISplineComputation)_splineComputationFactory.Create(volume.PanoramaCurve, 0.4);
                UpdateAnnotations(coronalAnnotation, panoramAnnotation, axialPanoramaAnnotation, volume.PanoramaCurve.Thickness / 2);
            });
        }

        private void SynchronizeFilters()
        {
            // Filter changes are copied along a chain of frames: axial to LSA, LSA to TSA, and TSA
            // to the panorama inspector. Each copy is triggered by the source frame's Filters
            // change.
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, m => m.Filters, () => UpdateFilters(AxialSliceVolume.Model, LsaVolume.Model));
            _notifyPropertyChangedListener.Attach(LsaVolume.Model, m => m.Filters, () => UpdateFilters(LsaVolume.Model, TsaVolume.Model));
            _notifyPropertyChangedListener.Attach(TsaVolume.Model, m => m.Filters, () => UpdateFilters(TsaVolume.Model, InspectablePanoramaVolume.PanoramaInspector.Model));
            _notifyPropertyChangedListener.Attach(TsaVolume.Model, m => m.Filters, () => UpdateFilters(InspectablePanoramaVolume.PanoramaInspector.Model, AxialSliceVolume.Model));
        }

        private void UpdateAnnotations(IAnchoredAnnotationModel coronalAnnotation, IAnchoredAnnotationModel panoramAnnotation, IAnchoredAnnotationModel axialPanoramaAnnotation, double thickness)
        {
            // Coronal points come from the LSA focus ROI position. Hull points come from the
            // thickness and the axial focus Z, and the same hull list feeds both the 3D panorama
            // annotation and the axial panorama annotation.
            IEnumerable<Point3D> coronalPoints = Model.DefaultSplineComputation.CreateFreehandAnnotationPoints(LsaVolume.FocusPoint.RoiPosition);
            IList<Point3D> hullPoints = Model.DefaultSplineComputation.CreatePointsForSplineHull(thickness, AxialSliceVolume.FocusPoint.RoiPosition.Z);
            UpdateFreeHandAnnotationPoints(coronalAnnotation, coronalPoints);
            UpdateFreeHandAnnotationPoints(panoramAnnotation, hullPoints);
            UpdateFreeHandAnnotationPoints(axialPanoramaAnnotation, hullPoints);
        }

        private void UpdateFreeHandAnnotationPoints(IAnchoredAnnotationModel annotation, IEnumerable<Point3D> newPoints)
        {
            // Bulk change wraps the clear and refill of the anchors, so the anchor list is
            // replaced in one batch rather than one point at a time.
            using (annotation.MediaAnchors.BeginBulkChange())
            {
                Matrix3D matrix = Perspective3DVolume.Model.Volume.PatientPoseRelativeToDevice.ToMatrix();
                // Points are turned into annotation anchors with the inverse of the patient pose;
                // Matrix3D.Invert throws if that pose matrix is not invertible.
                matrix.Invert();
                // Transforming a Vector3D ignores translation, so the normal is the pose-inverted
                // Z axis, and every anchor shares it.
                Vector3D normal = matrix.Transform(new Vector3D(0, 0, 1));
                annotation.MediaAnchors.Clear();
                annotation.MediaAnchors.AddRange(newPoints.Select(p => new MediaAnchor(matrix.Transform(p), normal)));
            }
        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            // Both synchronizers are created only in InitializeSynchronization, so calling this
            // first would dereference null fields.
            _focusPointSynchronizer.RemoveSyncProperty(m => m.FocusPoint);
            _focusPointSynchronizer.Remove(InspectablePanoramaVolume.PanoramaInspector.Model);
            _focusPointSynchronizer.Remove(InspectablePanoramaVolume.Model);
            _focusPointSynchronizer.Remove(LsaVolume.Model);
            _focusPointSynchronizer.Remove(TsaVolume.Model);
            _focusPointSynchronizer.Remove(AxialSliceVolume.Model);
            _focusPointSynchronizer.Remove(Perspective3DVolume.Model);
            _focusPointSynchronizer = null;

            _toneMappingPropertySynchronizer.RemoveSyncProperty(m => m.Brightness);
            _toneMappingPropertySynchronizer.RemoveSyncProperty(m => m.Contrast);
            _toneMappingPropertySynchronizer.RemoveSyncProperty(m => m.Gamma);
            _toneMappingPropertySynchronizer.Remove(InspectablePanoramaVolume.PanoramaInspector.Model);
            _toneMappingPropertySynchronizer.Remove(LsaVolume.Model);
            _toneMappingPropertySynchronizer.Remove(TsaVolume.Model);
            _toneMappingPropertySynchronizer.Remove(AxialSliceVolume.Model);

            // Removes the listeners attached by SynchronizeFreeHandAnnotation and
            // SynchronizeFilters.
            _notifyPropertyChangedListener.DetachAll();

            if (_panoramaModel != null)
            {
                _panoramaModel.FilterAddedOrRemoved -= PanoramaModelOnInversionFilterAddedOrRemoved;
            }

            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Unsubscribe(OnFocusPointLineThicknessChanged);
            MaximizeViewResetRequested  -= OnMaximizeViewResetRequested;
            MaximizeViewRequested  -= OnMaximizeViewRequested;
        }

        internal void InitializeSynchronization()
        {
            // The focus-point synchronizer spans all six frame models, including the inspector,
            // and routes each change through FocusPointMapper.
            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);

            _focusPointSynchronizer.AddSyncProperty(m => m.FocusPoint, FocusPointMapper);
            _focusPointSynchronizer.Add(InspectablePanoramaVolume.PanoramaInspector.Model);
            _focusPointSynchronizer.Add(InspectablePanoramaVolume.Model);
            _focusPointSynchronizer.Add(LsaVolume.Model);
            _focusPointSynchronizer.Add(TsaVolume.Model);
            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(Perspective3DVolume.Model);

            // Tone mapping is shared among four models only: LSA, TSA, axial slice and the
            // panorama inspector. The 3D perspective and the panorama frame itself are left out.
            _toneMappingPropertySynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Brightness);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Contrast);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Gamma);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Filters);
            _toneMappingPropertySynchronizer.Add(LsaVolume.Model);
            _toneMappingPropertySynchronizer.Add(TsaVolume.Model);
            _toneMappingPropertySynchronizer.Add(AxialSliceVolume.Model);
            _toneMappingPropertySynchronizer.Add(InspectablePanoramaVolume.PanoramaInspector.Model);

            SynchronizeFocusPointAnnotations();
            SynchronizeFreeHandAnnotation();
            SynchronizeFilters();

            // The maps are picked by the runtime focus-point types of source and destination. Box
            // to box copies the focus point directly; any pair with a spline side goes to the
            // matching SpecialFocusPointMapper overload.
            _mapper.DefineMap<IMediaFrameBoxRoiFocusPoint, IMediaFrameBoxRoiFocusPoint>().Action(BoxRoiFocusPointMapper);
            _mapper.DefineMap<IMediaFrameBoxRoiFocusPoint, IMediaFrameSplineRoiFocusPoint>().Action(SpecialFocusPointMapper);
            _mapper.DefineMap<IMediaFrameSplineRoiFocusPoint, IMediaFrameBoxRoiFocusPoint>().Action(SpecialFocusPointMapper);
            _mapper.DefineMap<IMediaFrameSplineRoiFocusPoint, IMediaFrameSplineRoiFocusPoint>().Action(SpecialFocusPointMapper);

            // Finally moves the axial slice to the LSA focus position so the views start aligned.
            AxialSliceVolume.Model.SetPosition(LsaVolume.FocusPoint.Position);
        }

        private Point3D CreatePosition(IMediaFrameModel src, Point3D position, double y)
        {
            // Y is replaced only when the source is the panorama frame. For example, position (10,
            // 5, 3) with y = 7 becomes (10, 7, 3); any other source returns the position
            // unchanged.
            if (src != InspectablePanoramaVolume.Model)
            {
                return position;
            }

            return new Point3D(position.X, y, position.Z); // Only for panorama: use the given y as a constant
        }

        private IOwsFocusPoint FocusPointMapper(IMediaFrameModel src, IMediaFrameModel dest, IOwsFocusPoint oldSrcValue, IOwsFocusPoint newSrcValue, IOwsFocusPoint oldDestValue)
        {
            // The panorama frame keeps its own focus point, so changes elsewhere never move it
            // through this mapper.
            if (dest == InspectablePanoramaVolume.Model)
            {
                return dest.FocusPoint;
            }

            // The TypeMapper writes into dest through the maps defined in
            // InitializeSynchronization, and dest's updated focus point is returned as the
            // synchronized value.
            return _mapper.Map<IMediaFrameModel, IMediaFrameModel>(src, dest).FocusPoint;
        }

        private static void UpdateRectangleAnnotationThickness(object mediaFrameViewModel, double newThickness)
        {
            // The argument is typed object and cast to IMediaFrameViewModel, so a non-null value
            // of another type would throw.
            if (mediaFrameViewModel == null)
            {
                return;
            }

            ((IMediaFrameViewModel)mediaFrameViewModel).Annotations.OfType<IRectangleAnnotationModel>().ForEach(annotation => annotation.Thickness = newThickness);
        }

        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            double newThickness = focusPointLineThicknessChangedEventArgs.NewValue;

            // TSA and LSA get both the focus-point line and the rectangle thickness update; the
            // axial slice gets only the rectangle update.
            UpdateFocusPointAnnotationLineThickness(TsaVolume, newThickness);
            UpdateFocusPointAnnotationLineThickness(LsaVolume, newThickness);
            UpdateRectangleAnnotationThickness(AxialSliceVolume, newThickness);
            UpdateRectangleAnnotationThickness(TsaVolume, newThickness);
            UpdateRectangleAnnotationThickness(LsaVolume, newThickness);
        }

        private void PanoramaModelOnInversionFilterAddedOrRemoved(object sender, List<IOwsViewFilter> filterlist)
        {
            int invertCount = 0;

            // A null or empty list leaves the count at 0, which clears the inverted text flag.
            if (filterlist?.Count > 0)
            {
                invertCount += filterlist.OfType<InversionFilter>().Count();
            }

            // Inversions cancel in pairs: one or three InversionFilters set the flag, while zero
            // or two clear it.
            InspectablePanoramaVolume.PanoramaInspector.IsTextColorInverted = (invertCount % 2) == 1;
        }
        private void SpecialFocusPointMapper(IMediaFrameBoxRoiFocusPoint src, IMediaFrameSplineRoiFocusPoint dest)
        {
            // The cast throws if the destination ROI is not a RegionOfInterest. For the inspector,
            // the panorama frame's ROI is used instead of its own.
            RegionOfInterest roi = (RegionOfInterest)dest.FocusPoint.Roi;
            if (dest == InspectablePanoramaVolume.PanoramaInspector.Model)
            {
                roi = InspectablePanoramaVolume.FocusPoint.Roi;
            }

            // Converts the source's world position into the destination's ROI coordinates.
            dest.SetRoiPosition(roi.WorldToRoi(src.FocusPoint.Position));
        }

        private void SpecialFocusPointMapper(IMediaFrameSplineRoiFocusPoint src, IMediaFrameBoxRoiFocusPoint dest)
        {
            // Works in world coordinates. A panorama source has its Y replaced by the LSA world Y
            // before the box frame's focus point is moved.
            dest.FocusPoint = dest.FocusPoint.ChangePosition(CreatePosition(src, src.FocusPoint.Position, LsaVolume.FocusPoint.Position.Y));
        }

        private void SpecialFocusPointMapper(IMediaFrameSplineRoiFocusPoint src, IMediaFrameSplineRoiFocusPoint dest)
        {
            // Works in ROI coordinates throughout. A panorama source takes its Y from the LSA ROI
            // position, not its world position.
            Point3D position = CreatePosition(src, src.FocusPoint.RoiPosition, LsaVolume.FocusPoint.RoiPosition.Y);
            dest.SetRoiPosition(position);
        }

        private void BoxRoiFocusPointMapper(IMediaFrameBoxRoiFocusPoint src, IMediaFrameBoxRoiFocusPoint dest)
        {
            // Box to box shares the same focus point value with no conversion.
            dest.FocusPoint = src.FocusPoint;
        }
    }
}
