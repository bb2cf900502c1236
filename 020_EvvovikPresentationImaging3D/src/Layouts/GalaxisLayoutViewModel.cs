/*
 * Coordinates a 3D imaging layout of five frames: an inspectable panorama, a 3D perspective, the
 * LSA and TSA slice projections and an axial slice. The constructor stores dependencies and hooks
 * up events. InitializeSynchronization must run before Uninitialize, because it creates both
 * property synchronizers that Uninitialize dereferences. InitializeSynchronization links focus
 * point and tone mapping values across the frame models and defines the type maps that convert
 * focus points between box and spline ROIs. It also attaches listeners that keep rectangle,
 * freehand and filter state in step. Uninitialize detaches all of this and unsubscribes the
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Business.Filters;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal class GalaxisLayoutViewModel : Imaging3DLayoutViewModel<IGalaxisLayout>, IGalaxisLayoutViewModel
    {
        #region private Fields

        /// <summary>
        /// Passed to each PropertySynchronizer created in InitializeSynchronization.
        /// </summary>
        private readonly ILoggerService _loggerService;
        /// <summary>
        /// Every listener attached here is released together by DetachAll in Uninitialize.
        /// </summary>
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        /// <summary>
        /// Holds the focus point conversions defined in InitializeSynchronization; FocusPointMapper
        /// uses them for each synchronized focus point change.
        /// </summary>
        private readonly TypeMapper _mapper;
        /// <summary>
        /// Null when the panorama view model's Model is not a MediaFrameVolPanoramaModel; the event
        /// hookup and unhookup are then skipped.
        /// </summary>
        private readonly MediaFrameVolPanoramaModel _panoramaModel;
        private readonly OwsEventAggregator _eventAggregator;

        /// <summary>
        /// Null until InitializeSynchronization runs and set back to null by Uninitialize.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;
        private PropertySynchronizer<IMediaFrameModel> _toneMappingPropertySynchronizer;
        private ISplineComputationFactory _splineComputationFactory;

        /// <summary>
        /// Identify the freehand annotations that SynchronizeFreeHandAnnotation looks up in the
        /// perspective and axial frames; each must occur exactly once.
        /// </summary>
        private readonly Guid _panoramaAnnotationGuid = Guid.Parse("5399F528-3F63-4217-85B3-1B30E9E74407");
        private readonly Guid _coronalAnnotationGuid = Guid.Parse("F53BCD1A-9D0F-41CE-BBD1-99B5ECD092BC");
        private readonly Guid _axialPanoramaAnnotationGuid = Guid.Parse("2647A60E-F1A2-4956-81A3-B8086A2D11B8");
        #endregion

        public GalaxisLayoutViewModel(IGalaxisLayout imaging3DLayout, INotifyPropertyChangedListener notifyPropertyChangedListener, ILoggerService loggerService, ISplineComputationFactory splineComputationFactory, OwsEventAggregator eventAggregator, IMediaFrameViewModelVolSliceProjection tsaViewModel, IMediaFrameViewModelVolSliceProjection lsaViewModel, IInspectableMediaFrameVolPanoramaViewModel inspectablePanoramaViewModel)
			: base(imaging3DLayout, notifyPropertyChangedListener)
        {
            _splineComputationFactory = splineComputationFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _loggerService = loggerService;

			// The full screen, maximize and reset commands are no-ops; the maximize and reset ones
			// always report that they can execute.
			FullScreenCommand = new OwsUICommand(e => { });
			CloseFullScreenCommand = new OwsUICommand(e => { });
			TsaVolume = tsaViewModel;
            LsaVolume = lsaViewModel;
            InspectablePanoramaVolume = inspectablePanoramaViewModel;

            // The cast decides whether inversion filter changes on the panorama drive the
            // inspector's text color.
            _panoramaModel = InspectablePanoramaVolume.Model as MediaFrameVolPanoramaModel;
            if (_panoramaModel != null)
                _panoramaModel.FilterAddedOrRemoved += PanoramaModelOnInversionFilterAddedOrRemoved;

            // Gives the panorama inspector the Zoom and Panning values of the panorama view model
            // it belongs to.
            InspectablePanoramaVolume.PanoramaInspector.Zoom = inspectablePanoramaViewModel.Zoom;
            InspectablePanoramaVolume.PanoramaInspector.Panning = inspectablePanoramaViewModel.Panning;

            // Maximize & Reset
            CurrentFrameMaximizeCommand = new OwsUICommand(() => { }, () => true);
            ResetMaximizedFrameCommand = new OwsUICommand(() => { }, () => true);
            _mapper = new TypeMapper();

            _eventAggregator = eventAggregator;
            // Unsubscribed in Uninitialize, so the aggregator no longer calls this instance after
            // teardown.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>()
                .Subscribe(OnFocusPointLineThicknessChanged);
        }

		#region Properties

		public ICommand FullScreenCommand { get; }
		public ICommand CloseFullScreenCommand { get; }

		public IOwsUICommand CurrentFrameMaximizeCommand { get; }
		public IOwsUICommand ResetMaximizedFrameCommand { get; }

		public IMediaFrameViewModelVolSliceProjection TsaVolume { get; }
		public IMediaFrameViewModelVolSliceProjection LsaVolume { get; }
        public IInspectableMediaFrameVolPanoramaViewModel InspectablePanoramaVolume { get; }

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// The returned list covers the panorama, perspective, LSA, TSA and axial frames, in that
		/// order.
		/// </summary>
		protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModel> { InspectablePanoramaVolume, Perspective3DVolume, LsaVolume,
                TsaVolume, AxialSliceVolume };
		}

        /// <summary>
        /// Pairs frames for rectangle annotation syncing: LSA with TSA, TSA with LSA, axial with
        /// both slices, and perspective with TSA.
        /// </summary>
        private void SynchronizeFocusPointAnnotations()
        {
            SynchronizeRectangleAnnotations(LsaVolume.Model, TsaVolume.Model);

            SynchronizeRectangleAnnotations(TsaVolume.Model, LsaVolume.Model);

            SynchronizeRectangleAnnotations(AxialSliceVolume.Model, TsaVolume.Model, LsaVolume.Model);

            SynchronizeRectangleAnnotations(Perspective3DVolume.Model, TsaVolume.Model);
        }

        private void SynchronizeFreeHandAnnotation()
        {
            // The volume model is read once, so the handlers below keep using this instance.
            var volumeModel = AxialSliceVolume.Model.Volume;
            // Single throws if the annotation with the GUID is missing or present more than once,
            // so the frames must already carry these annotations.
            var panoramAnnotation = Perspective3DVolume.Annotations
                .OfType<FreeHandAnnotationModel>()
                .Single(a => a.Guid == _panoramaAnnotationGuid);
            var coronalAnnotation = Perspective3DVolume.Annotations
                .OfType<FreeHandAnnotationModel>()
                .Single(a => a.Guid == _coronalAnnotationGuid);
            var axialPanoramaAnnotation = AxialSliceVolume.Annotations
                .OfType<FreeHandAnnotationModel>()
                .Single(a => a.Guid == _axialPanoramaAnnotationGuid);

            // A change of the perspective focus point or of its view transformation recomputes the
            // freehand points with half the panorama curve thickness, e.g. thickness 8 gives 4.
            _notifyPropertyChangedListener.Attach(Perspective3DVolume.Model, i => i.FocusPoint,
                () => UpdateAnnotations(coronalAnnotation, panoramAnnotation, axialPanoramaAnnotation, volumeModel.PanoramaCurve.Thickness/2));
            _notifyPropertyChangedListener.Attach(Perspective3DVolume.Model, i => i.EffectiveVolumeViewTransformation,
                () => UpdateAnnotations(coronalAnnotation, panoramAnnotation, axialPanoramaAnnotation, volumeModel.PanoramaCurve.Thickness/2));
            _notifyPropertyChangedListener.Attach(volumeModel, i => i.PanoramaCurve, () =>
            {
                // The spline computation is rebuilt from the new curve before the annotations are
                // updated, so the hull points come from the current curve.
                Model.DefaultSplineComputation = _splineComputationFactory.Create(volumeModel.PanoramaCurve, 0.4);
                UpdateAnnotations(coronalAnnotation, panoramAnnotation, axialPanoramaAnnotation, volumeModel.PanoramaCurve.Thickness / 2);
            });
        }

        /// <summary>
        /// Filter changes are passed along a chain of frame pairs: axial to LSA, LSA to TSA and TSA
        /// to the panorama inspector. Each TSA change also calls UpdateFilters with the panorama
        /// inspector and then the axial model.
        /// </summary>
        private void SynchronizeFilters()
        {
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, i => i.Filters, () => UpdateFilters(AxialSliceVolume.Model, LsaVolume.Model));
            _notifyPropertyChangedListener.Attach(LsaVolume.Model, i => i.Filters, () => UpdateFilters(LsaVolume.Model, TsaVolume.Model));
            _notifyPropertyChangedListener.Attach(TsaVolume.Model, i => i.Filters, () => UpdateFilters(TsaVolume.Model, InspectablePanoramaVolume.PanoramaInspector.Model));
            _notifyPropertyChangedListener.Attach(TsaVolume.Model, i => i.Filters, () => UpdateFilters(InspectablePanoramaVolume.PanoramaInspector.Model, AxialSliceVolume.Model));
        }

        /// <summary>
        /// Coronal points follow the LSA focus ROI position, and the spline hull is built at the
        /// axial focus Z. The panorama and axial panorama annotations both receive the same hull
        /// point sequence.
        /// </summary>
        private void UpdateAnnotations(IAnchoredAnnotationModel coronalAnnotation,
            IAnchoredAnnotationModel panoramAnnotation, IAnchoredAnnotationModel axialPanoramaAnnotation, double thickness)
        {
            var coronalPoints = Model.DefaultSplineComputation.CreateFreehandAnnotationPoints(LsaVolume.FocusPoint.RoiPosition);
            var hullPoints = Model.DefaultSplineComputation.CreatePointsForSplineHull(thickness, AxialSliceVolume.FocusPoint.RoiPosition.Z);
            UpdateFreeHandAnnotationPoints(coronalAnnotation, coronalPoints);
            UpdateFreeHandAnnotationPoints(panoramAnnotation, hullPoints);
            UpdateFreeHandAnnotationPoints(axialPanoramaAnnotation, hullPoints);
        }

        /// <summary>
        /// Replaces all anchors of the annotation inside a bulk change, so listeners see one update
        /// rather than a Clear followed by many adds.
        /// </summary>
        private void UpdateFreeHandAnnotationPoints(IAnchoredAnnotationModel annotation,
            IEnumerable<Point3D> newPoints)
        {
            using (annotation.MediaAnchors.BeginBulkChange())
            {
                // the matrix is "swapped" so that it is transformed back to volume space
                var matrix = Perspective3DVolume.Model.EffectiveVolumeViewTransformation.ToMatrix();
                // Matrix3D.Invert throws InvalidOperationException if the view transformation is
                // not invertible.
                matrix.Invert();

                // Clearing first means the anchors equal exactly the new points, with no leftovers
                // from an earlier curve.
                annotation.MediaAnchors.Clear();
                annotation.MediaAnchors.AddRange(newPoints
                    .Select(p => new MediaAnchor(matrix.Transform(p), matrix.Transform(new Vector3D(0, 0, 1))))); // (0 0 1) is the volumes default vorientation vector
            }
        }

        /// <summary>
        /// Undoes InitializeSynchronization after the base teardown. It needs the synchronizers to
        /// be non-null, so calling it twice or before initialization throws.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();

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

            // Drops every listener attached in the Synchronize methods together, including the
            // freehand and filter handlers.
            _notifyPropertyChangedListener.DetachAll();
            if (_panoramaModel != null)
                _panoramaModel.FilterAddedOrRemoved -= PanoramaModelOnInversionFilterAddedOrRemoved;
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>()
                .Unsubscribe(OnFocusPointLineThicknessChanged);
        }

        /// <summary>
        /// The focus point synchronizer spans all six models, including both the panorama model and
        /// its inspector. Tone mapping spans only the LSA, TSA, axial and inspector models.
        /// </summary>
        internal void InitializeSynchronization()
        {
            // FocusPointMapper is called for each focus point propagation between the models added
            // below.
            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _focusPointSynchronizer.AddSyncProperty(m => m.FocusPoint, FocusPointMapper);
            _focusPointSynchronizer.Add(InspectablePanoramaVolume.PanoramaInspector.Model);
            _focusPointSynchronizer.Add(InspectablePanoramaVolume.Model);
            _focusPointSynchronizer.Add(LsaVolume.Model);
            _focusPointSynchronizer.Add(TsaVolume.Model);
            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(Perspective3DVolume.Model);

            _toneMappingPropertySynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Brightness);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Contrast);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Gamma);
            _toneMappingPropertySynchronizer.AddSyncProperty(m => m.Filters);

            _toneMappingPropertySynchronizer.Add(LsaVolume.Model);
            _toneMappingPropertySynchronizer.Add(TsaVolume.Model);
            _toneMappingPropertySynchronizer.Add(AxialSliceVolume.Model);
            _toneMappingPropertySynchronizer.Add(InspectablePanoramaVolume.PanoramaInspector.Model);
            
            // These attach listeners that read the volume, annotations and spline computation, so
            // the frames must already be set up when this runs.
            SynchronizeFocusPointAnnotations();
            SynchronizeFreeHandAnnotation();
            SynchronizeFilters();

            // define explicit maps for defined behavior
            // Creating maps should only happen in an seperate function and style without fluent apis (breakpoint debugging)
            _mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>()
                .Action((src, dest) =>
            {
                dest.FocusPoint = src.FocusPoint;
            });

            // Converts the world position of the source into the destination's spline ROI
            // coordinates.
            _mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>().Action((src, dest) =>
            {
                var roi = dest.FocusPoint.Roi;
                // For the inspector model, the inspectable panorama's own ROI is used instead of
                // the inspector's.
                if (dest == InspectablePanoramaVolume.PanoramaInspector.Model)
                    roi = InspectablePanoramaVolume.FocusPoint.Roi;
                var roiPos = roi.WorldToRoi(src.FocusPoint.Position);
				dest.FocusPoint = dest.FocusPoint.ChangeRoiPosition(roiPos);
            });

            // Spline to box mapping keeps the position, except that a source from the panorama
            // model takes its Y from the LSA focus position.
            _mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>().Action((src, dest) =>
            {
                var pos = CreatePosition(src, src.FocusPoint.Position, LsaVolume.FocusPoint.Position.Y);
                dest.FocusPoint = dest.FocusPoint.ChangePosition(pos);
			});

            // Same rule in ROI coordinates: a panorama source gets the LSA ROI Y, and other
            // sources pass through unchanged.
            _mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>().Action((src, dest) =>
            {
                var roiPos = CreatePosition(src, src.FocusPoint.RoiPosition, LsaVolume.FocusPoint.RoiPosition.Y);
				dest.FocusPoint = dest.FocusPoint.ChangeRoiPosition(roiPos);
            });

            // Starts the axial slice at the LSA focus position, so the slices agree before the
            // first user change.
            AxialSliceVolume.Model.SetPosition(LsaVolume.FocusPoint.Position);
        }

        /// <summary>
        /// Only the panorama model's positions are changed. For a source (10, 3, 7) and y 42 the
        /// result is (10, 42, 7); any other source returns the position as is.
        /// </summary>
        private Point3D CreatePosition(IMediaFrameModel src, Point3D position, double y)
        {
            return src == InspectablePanoramaVolume.Model ? new Point3D(position.X, y, position.Z) : position;
        }

        #endregion Public Methods

        #region Commands

        /// <summary>
        /// When the destination is the panorama model, its own focus point is returned, so the
        /// synchronizer leaves it unchanged. Every other destination gets the focus point written
        /// by the matching map action.
        /// </summary>
        private IOwsFocusPoint FocusPointMapper(IMediaFrameModel src, IMediaFrameModel dest, IOwsFocusPoint oldSrcValue, IOwsFocusPoint newSrcValue, IOwsFocusPoint oldDestValue)
        {
            return dest != InspectablePanoramaVolume.Model ? _mapper.Map(src, dest).FocusPoint : dest.FocusPoint;
        }

        #endregion Commands

        #region private helper functions

        /// <summary>
        /// A null view model returns without changes. ToList takes a snapshot of the annotations
        /// before any thickness is set.
        /// </summary>
        private void UpdateRectangleAnnotationThickness(IMediaFrameViewModelVolSliceProjection mediaFrameViewModel, double newThickness)
        {
            var rectanglesAnnotationModels = mediaFrameViewModel?.Annotations.OfType<IRectangleAnnotationModel>().ToList();
            if (rectanglesAnnotationModels == null) return;
            foreach (var rectangleAnnotationModel in rectanglesAnnotationModels)
            {
                // Only concrete RectangleAnnotationModel instances are changed; other
                // IRectangleAnnotationModel implementations keep their thickness.
                if (rectangleAnnotationModel is RectangleAnnotationModel rectAnnotationModel)
                    rectAnnotationModel.Thickness = newThickness;
            }
        }

        /// <summary>
        /// TSA and LSA update both their focus point lines and their rectangles. The axial slice
        /// updates only its rectangles.
        /// </summary>
        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            var newThickness = focusPointLineThicknessChangedEventArgs.NewValue;
            UpdateFocusPointAnnotationLineThickness(TsaVolume, newThickness);
            UpdateFocusPointAnnotationLineThickness(LsaVolume, newThickness);

            UpdateRectangleAnnotationThickness(AxialSliceVolume, newThickness);
            UpdateRectangleAnnotationThickness(TsaVolume, newThickness);
            UpdateRectangleAnnotationThickness(LsaVolume, newThickness);
        }

        /// <summary>
        /// The text color is inverted when the list holds an odd number of InversionFilter entries.
        /// Two inversions cancel (2 % 2 = 0), while three invert it; a null or empty list gives
        /// count 0, so the text is not inverted.
        /// </summary>
        private void PanoramaModelOnInversionFilterAddedOrRemoved(object sender, List<IOwsViewFilter> filterlist)
        {
            var count = 0;

            if (filterlist?.Count > 0)
            {
                count += filterlist.OfType<InversionFilter>().Count();
            }
            
            InspectablePanoramaVolume.PanoramaInspector.IsTextColorInverted = count%2 == 1;
        }
        #endregion private helper functions
    }
}
