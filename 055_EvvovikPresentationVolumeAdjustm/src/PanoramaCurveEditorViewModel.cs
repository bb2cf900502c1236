/*
 * A view model for editing a panorama curve drawn over an axial slice. It turns the model's
 * effective panorama region into frame-space control points, a sampled spline polyline and a
 * closed thickness band. User edits go back to the model as a new custom panorama region: dragged
 * points, translation, rotation, thickness or a chosen preset. Edits reach the model through
 * SetCustomPanoramaRegion or LoadSpline, and CalculateData or CalculateVisualSplinePoints then
 * rebuild the visible geometry through the WorldToFrame and FrameToWorld delegates. A cached
 * spline computation is shared state that both the ControlPoints setter and CalculateData clear,
 * and a property synchronizer keeps the two frames' focus points aligned.
 */
namespace Evvovik.Presentation.VolumeAdjustment
{
    using FoundationExtensions;
    using FundamentalsExtensions;
    using MediaManagementExtensions;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Debugging;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.TypeMapping;
    using PresentationCommon.Model;
    using Sidexis.Business.Common.Tools;
    using Evvovik.Business.VolumeAdjustment.Contracts;
    using Evvovik.Presentation.VolumeAdjustment.Contracts;
    using Evvovik.Quatato.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Vector = System.Windows.Vector;

    public class PanoramaCurveEditorViewModel : VelnoLin.Presentation.Common.ViewModelBase, IPanoramaCurveEditorViewModel
    {
        #region Fields

        /// <summary>
        /// Builds spline samplings of a region; CalculateVisualSplinePoints calls it with the
        /// region's translation and rotation cleared.
        /// </summary>
        private readonly ISplineComputationFactory _splineComputationFactory;
        private readonly ILoggerService _loggerService;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly INotifyPropertyChangedListener _changeListener;
        private readonly TypeMapper _mapper;

        private IPanoramaCurveEditorModel _model;
        /// <summary>
        /// Cached sampling of the current spline; null means CalculateVisualSplinePoints must
        /// create a new one before reading points or normals.
        /// </summary>
        private ISplineComputation _splineComputation;

        private ICurvePreSetting _selectedPanoramaCurveName;

        /// <summary>
        /// Backing value for Rotation, which CalculateRotationAndTranslation sets to the negation
        /// of the spline's RotationZ.
        /// </summary>
        private double _angle;

        #region Synchronizer

        /// <summary>
        /// Keeps FocusPoint aligned between the panorama and axial frame models; InitViewModels
        /// creates and configures it.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _mediaFrameSynchronizer;

        #endregion

        #region Geometry

        /// <summary>
        /// Closed outline of the band of width PanoramaCurveThickness around the spline, in frame
        /// coordinates.
        /// </summary>
        private PointCollection _thicknessSplinePointsCollection;
        private PointCollection _splinePointsCollection;

        private IList<IControlPointViewModel> _controlPoints;
        /// <summary>
        /// Last translation returned by the getter or stored by the setter; the setter compares
        /// against it to skip unchanged values.
        /// </summary>
        private Vector _actualTranslation;

        #endregion

        #endregion

        #region Constructor

        public PanoramaCurveEditorViewModel(IPanoramaCurveEditorModel model, ISplineComputationFactory splineComputationFactory,
                                            ILoggerService loggerService, IMediaFrameViewModelFactory mediaFrameViewModelFactory,
                                            IOwsEventAggregator eventAggregator, INotifyPropertyChangedListener changeListener)
        {
            this.PanoramaCurveNames = new ObservableCollection<ICurvePreSetting>();
            _eventAggregator = eventAggregator;
            _changeListener = changeListener;

            // A patient registration change empties the control points on the UI thread; assigning
            // through the property also drops the cached spline computation.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(e => { ControlPoints = new List<IControlPointViewModel>(); }, OwsThreadOption.OwsUiThread, false);
            _splineComputationFactory = splineComputationFactory;
            _loggerService = loggerService;
            this.PreviewCommand = new OwsUICommand(this.HandlePreviewCommand);

            this.PanoramaViewModel = mediaFrameViewModelFactory.CreateViewModel(model.MediaFramePanoramaModel);
            this.AxialSliceViewModel = mediaFrameViewModelFactory.CreateViewModel(model.MediaFrameVolumeAxialModel);

            // The default projection drops Z, so world (3, 4, 7) maps to frame point (3, 4) and
            // the origin maps to (0, 0).
            this.WorldToFrame = d => new Point(d.X, d.Y);

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug(string.Empty);
            }

            #region Properties

            _model = model;

            // Each preset name gets a size label, Small by default; Wide is checked after Medium,
            // so a name containing both words is labelled Wide.
            foreach (var curveName in _model.PanoramaCurveNames)
            {
                var size = "Small";
                if (curveName.Contains("Medium"))
                {
                    size = "Medium";
                }
                if (curveName.Contains("Wide"))
                {
                    size = "Wide";
                }

                PanoramaCurveNames.Add(new CurvePreSetting(curveName, size));
            }

            //To calculate Pixel dimensions.
            changeListener.Attach(_model.MediaFrameVolumeAxialModel, m => m.Width, this.CalculateData);
            // A change of either the axial frame's width or its height recalculates all derived
            // geometry.
            changeListener.Attach(_model.MediaFrameVolumeAxialModel, m => m.Height, this.CalculateData);

            _mapper = new TypeMapper();

            #endregion

            // Runs last because it needs _model and _mapper already assigned.
            this.InitViewModels();
        }

        #endregion

        #region Methods

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // Releases the width and height subscriptions attached in the constructor.
            _changeListener.DetachAll();
        }

        public Rect CalculateVolumeBoundingBox()
        {
            // Calculate 3D volume World bounding box. 
            var volume = _model.MediaFrameVolumeAxialModel.Volume;
            // World extent is voxel count times voxel size, with the box centred on the origin;
            // 400 voxels of 0.2 give 80, spanning -40 to 40.
            var width = volume.VoxelCountX * volume.VoxelSizeX;
            var height = volume.VoxelCountY * volume.VoxelSizeY;
            var depth = volume.VoxelCountZ * volume.VoxelSizeZ;

            // Calculate 3D to 2D mapped volume corners
            return GeometryExtensions.GetCornerPoints(new Rect3D(
                                                          new Point3D(-width / 2, -height / 2, -depth / 2),
                                                          new Size3D(width, height, depth)))
                                     .Select(p => this.WorldToFrame(p)).GetBoundingRect();
        }

        public Func<Point3D, Point> WorldToFrame { get; set; }
        public Func<Point, Point3D> FrameToWorld { get; set; }

        public bool IsModified => _model.IsModified;

        public bool HighPerformanceMode => _model.HighPerformanceMode;

        public ObservableCollection<ICurvePreSetting> PanoramaCurveNames { get; }

        public ICurvePreSetting SelectedPanoramaCurveName
        {
            get { return _selectedPanoramaCurveName; }
            set
            {
                if (_selectedPanoramaCurveName == value)
                {
                    return;
                }
                _selectedPanoramaCurveName = value;

                this.RaisePropertyChanged(nameof(this.SelectedPanoramaCurveName));
                // A different preset loads its spline and recalculates everything; setting the
                // same instance again returns early and does not reload.
                _selectedPanoramaCurveName?.InvokeOnInstanceIfNotNull(selectedName => { LoadSpline(selectedName.Name); });
            }
        }

        public double PanoramaCurveThickness
        {
            get { return _model.MediaFramePanoramaModel.EffectivePanoramaRegion.Thickness; }
            set
            {
                if (_model.MediaFramePanoramaModel.EffectivePanoramaRegion.Thickness.AlmostEqual(value))
                {
                    return;
                }
                // The axial focus position is saved before the region is replaced and restored
                // afterwards, so a thickness change does not move the axial focus.
                var pos = _model.MediaFrameVolumeAxialModel.FocusPoint.Position;
                _model.MediaFramePanoramaModel.CustomPanoramaRegion = _model.MediaFramePanoramaModel.EffectivePanoramaRegion.ChangeSplineThickness(value);
                ((IMediaFrameModelBoxRoiFocusPoint)_model.MediaFrameVolumeAxialModel).SetPosition(pos);

                // Passing true reuses the cached sampling and rebuilds only the band outline, not
                // the centre line.
                this.CalculateVisualSplinePoints(true);

                this.RaisePropertyChanged(nameof(this.PanoramaCurveThickness));
                this.RaisePropertyChanged(nameof(this.IsModified));
            }
        }

        public PointCollection SplinePointsCollection
        {
            get => _splinePointsCollection;
            private set => this.CompareSetRaiseProperty(ref _splinePointsCollection, value, () => this.SplinePointsCollection);
        }

        public PointCollection ThicknessSplinePointsCollection
        {
            get => _thicknessSplinePointsCollection;
            private set => this.CompareSetRaiseProperty(ref _thicknessSplinePointsCollection, value, () => this.ThicknessSplinePointsCollection);
        }

        public IList<IControlPointViewModel> ControlPoints
        {
            get => _controlPoints;
            private set
            {
                // force complete recomputation next time. Problem: if ControlPoints are converged in terms of
                // SmoothBegin/End changes are not recognized by the SplinePointsPeziers and the model is not recalculated.
                _splineComputation = null;
                this.CompareSetRaiseProperty(ref _controlPoints, value, () => this.ControlPoints);
            }
        }

        public IOwsUICommand PreviewCommand { get; private set; }

        public IMediaFrameViewModel AxialSliceViewModel { get; }

        public Vector TranslationXY
        {
            get
            {
                // Project volume position to current frame.
                var origin = WorldToFrame(new Point3D(0, 0, 0));
                // Panning and spline translation are projected as offsets from the projected
                // origin, then the origin is added back once; with the default projection, panning
                // (5, 0) and spline translation (2, 3) give (7, 3).
                var currentTranslation = this.WorldToFrame(new Point3D(_model.MediaFrameVolumeAxialModel.Panning.X, _model.MediaFrameVolumeAxialModel.Panning.Y, 0)) - origin;

                // Project panorama reference position to current frame.
                var splineTranslation = _model.MediaFramePanoramaModel.EffectivePanoramaRegion.Spline.TranslationXY;
                var referenceTranslation = this.WorldToFrame(new Point3D(splineTranslation.X, splineTranslation.Y, 0)) - origin;

                _actualTranslation = referenceTranslation + currentTranslation + new Vector(origin.X, origin.Y);

                return _actualTranslation;
            }
            set
            {
                if (_actualTranslation == value)
                {
                    return;
                }

                // Project volume position to current frame.
                var origin = WorldToFrame(new Point3D(0, 0, 0));
                var currentTranslation = this.WorldToFrame(new Point3D(_model.MediaFrameVolumeAxialModel.Panning.X, _model.MediaFrameVolumeAxialModel.Panning.Y, 0)) - origin;

                _actualTranslation = value;
                // The current panning offset is removed before projecting back, so only the
                // spline's own translation is stored; with identity projections, value (7, 3) and
                // panning (5, 0) give (2, 3).
                var desiredTranslation = this.FrameToWorld(new Point(_actualTranslation.X - currentTranslation.X, _actualTranslation.Y - currentTranslation.Y));

                SetCustomPanoramaRegion(_model.MediaFramePanoramaModel.EffectivePanoramaRegion.ChangeSplineTranslation(new Vector(desiredTranslation.X, desiredTranslation.Y)));

                this.RaisePropertyChanged(nameof(this.TranslationXY));
            }
        }

        public IMediaFrameViewModel PanoramaViewModel { get; }

        public double Rotation
        {
            get => _angle;
            set
            {
                // The region receives the negated angle, matching how the getter value is derived
                // from RotationZ; the region is rewritten before the comparison, so even an
                // unchanged angle produces a new custom region.
                SetCustomPanoramaRegion(_model.MediaFramePanoramaModel.EffectivePanoramaRegion.ChangeSplineRotation(-value));
                this.CompareSetRaiseProperty(ref _angle, value, () => this.Rotation);
            }
        }

        #endregion

        private void LoadSpline(string curveName)
        {
            // The model replaces the current spline with the named preset; everything derived from
            // the region is then recomputed.
            _model.LoadAndSetSpline(curveName);
            this.CalculateData();
        }

        public void CalculateData()
        {
            // Drops the cached sampling so it is rebuilt from the newly loaded region.
            _splineComputation = null;

            // Translation and rotation come first, control points second (their setter clears the
            // cache again), and the visible spline last, from the final region.
            this.CalculateRotationAndTranslation();
            this.CalculateControlPoints();
            this.CalculateVisualSplinePoints();
        }

        private void CalculateRotationAndTranslation()
        {
            this.RaisePropertyChanged(() => this.TranslationXY);
            this.Rotation = -_model.MediaFramePanoramaModel.EffectivePanoramaRegion.Spline.RotationZ;
        }

        private void CalculateControlPoints()
        {
            // Each world control point is projected into the frame and given UpdateSplinePoints as
            // its callback, so moving one writes the whole point set back to the region.
            this.ControlPoints = _model.MediaFramePanoramaModel.EffectivePanoramaRegion.GetValueOrDefault(region => region.Spline.ControlPoints, null)
                                                                     .Select(p => new ControlPointViewModel(this.WorldToFrame(p), this.UpdateSplinePoints)).OfType<IControlPointViewModel>()
                                                                     .ToList();
            var selectedPanoramaCurveName = _model.GetPresetNameFromCurrentControlPoints();
            if (string.IsNullOrEmpty(selectedPanoramaCurveName))
            {
                return;
            }

            // The field is assigned directly rather than through the setter, which would call
            // LoadSpline again; the change notification is raised by hand. When no preset matches,
            // the previous selection stays.
            _selectedPanoramaCurveName = PanoramaCurveNames.FirstOrDefault(c => c.Name.Equals(selectedPanoramaCurveName));
            this.RaisePropertyChanged(() => this.SelectedPanoramaCurveName);
        }

        private void UpdateSplinePoints()
        {
            // Get new absolute world coordinates of spline after user changed the control points.
            var controlPoints = this.ControlPoints.Select(p => this.FrameToWorld(p.ConvertedTransformedPosition));

            SetCustomPanoramaRegion(_model.MediaFramePanoramaModel.EffectivePanoramaRegion.SetControlPoints(controlPoints.Select(p => new Point3D(p.X, p.Y, 0))));
            this.CalculateVisualSplinePoints();
        }

        private void CalculateVisualSplinePoints(bool onlyThicknessUpdate = false)
        {
            var panoramaRegion = _model.MediaFramePanoramaModel.EffectivePanoramaRegion;

            // Only a thickness update relies on this cached instance; otherwise the sampling is
            // recreated just below regardless.
            if (_splineComputation == null)
            {
                _splineComputation = _splineComputationFactory.Create(panoramaRegion.ChangeSplineTransformation(new Vector(0, 0), 0), 1);
            }

            if (!onlyThicknessUpdate)
            {
                _splineComputation = _splineComputationFactory.Create(panoramaRegion.ChangeSplineTransformation(new Vector(0, 0), 0), 1);
                // The spline is sampled with zero translation and zero rotation, and the samples
                // are projected straight into the frame.
                SplinePointsCollection = new PointCollection(_splineComputation.SampledPoints.Select(point => this.WorldToFrame(point)));
            }

            var upperPoints = new List<Point3D>(_splineComputation.SampledPoints.Count);
            var lowerPoints = new List<Point3D>(_splineComputation.SampledPoints.Count);

            // Each sample is pushed half the thickness along its normal to both sides; point (10,
            // 0), normal (0, 1) and thickness 4 give (10, -2) and (10, 2).
            for (var i = 0; i < _splineComputation.SampledPoints.Count; ++i)
            {
                var normal = _splineComputation.SampledNormals[i] * this.PanoramaCurveThickness * 0.5;
                var p1 = new Point3D(_splineComputation.SampledPoints[i].X - normal.X, _splineComputation.SampledPoints[i].Y - normal.Y, 0);
                var p2 = new Point3D(_splineComputation.SampledPoints[i].X + normal.X, _splineComputation.SampledPoints[i].Y + normal.Y, 0);

                upperPoints.Add(p1);
                lowerPoints.Add(p2);
            }

            // The second side is appended in reverse and the first point repeated, so the outline
            // runs out along one edge, back along the other and closes on itself.
            for (var i = lowerPoints.Count - 1; i >= 0; --i)
            {
                upperPoints.Add(lowerPoints[i]);
            }

            upperPoints.Add(upperPoints[0]);
            ThicknessSplinePointsCollection = new PointCollection(upperPoints.Select(point => this.WorldToFrame(point)));
        }

        private void InitViewModels()
        {
            this.PanoramaViewModel.Model = _model.MediaFramePanoramaModel;
            this.AxialSliceViewModel.Model = _model.MediaFrameVolumeAxialModel;

            _mediaFrameSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            // The focus point is the only synchronized property, and MappingFunction converts it
            // between the two frame types.
            _mediaFrameSynchronizer.AddSyncProperty(m => m.FocusPoint, MappingFunction);
            _mediaFrameSynchronizer.Add(this.PanoramaViewModel.Model);
            _mediaFrameSynchronizer.Add(this.AxialSliceViewModel.Model);

            // Mapping from the box frame to the spline frame keeps the spline's X and Y and takes
            // only Z from the box frame.
            _mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>().Action((src, dest) =>
            {
                var val = new Point3D { X = dest.FocusPoint.RoiPosition.X, Y = dest.FocusPoint.RoiPosition.Y, Z = src.FocusPoint.RoiPosition.Z };
                dest.SetSplineRoiPosition(val);
            });

            // Mapping from the spline frame to the box frame copies the full focus position.
            _mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>().Action((src, dest) => { ((IMediaFrameModel)dest).SetPosition(src.FocusPoint.Position); });
        }

        private IOwsFocusPoint MappingFunction(IMediaFrameModel src, IMediaFrameModel dest, IOwsFocusPoint oldSrcValue, IOwsFocusPoint newSrcValue, IOwsFocusPoint oldDestValue)
        {
            // Runs whichever map matches the concrete types of src and dest, then hands dest's
            // resulting focus point back to the synchronizer.
            var mapper = _mapper.Map<IMediaFrameModel, IMediaFrameModel>(src, dest);
            return mapper.FocusPoint;
        }

        private void HandlePreviewCommand(object hoveredItem)
        {
            // Hovering a preset loads its spline for preview without changing
            // SelectedPanoramaCurveName; items that are not listed presets are ignored.
            if (!(hoveredItem is ICurvePreSetting perSetAsKeyValue))
            {
                return;
            }

            if (!this.PanoramaCurveNames.Contains(perSetAsKeyValue))
            {
                return;
            }

            this.LoadSpline(perSetAsKeyValue.Name);
        }

        private void SetCustomPanoramaRegion(PanoramaRegion panoramaRegion)
        {
            // The panorama focus depth is read before the region changes and reapplied with the
            // new X and Y, so replacing the region keeps the current slice depth.
            var z = _model.MediaFramePanoramaModel.FocusPoint.RoiPosition.Z;
            _model.MediaFramePanoramaModel.CustomPanoramaRegion = panoramaRegion;
            var pos = _model.MediaFramePanoramaModel.FocusPoint.RoiPosition;
            ((IMediaFrameModelSplineRoiFocusPoint)_model.MediaFramePanoramaModel).SetSplineRoiPosition(new Point3D(pos.X, pos.Y, z));
            this.RaisePropertyChanged(nameof(IsModified));
        }
    }
}
