/*
 * Edits a panorama curve, a spline with thickness, rotation and translation, drawn over an axial
 * slice of a volume. The constructor builds the preset list, creates the panorama and axial frame
 * view models and ties their focus points together. CalculateData then derives rotation,
 * translation, frame-space control points and the drawn curve and thickness band from the current
 * spline. Edits to thickness, translation, rotation or control points each write a new
 * PanoramaRegion back through SetPanoramaRegion and redraw. WorldToFrame has a default here but
 * FrameToWorld does not, so FrameToWorld has to be assigned before a translation is set or a
 * control point moves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Utils;
using Evvovik.Quatato.Utilities;
using Evvovik.Business.VolumeAdjustment;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Presentation.VolumeAdjustment
{
	public class PanoramaCurveEditorViewModel : ViewModelBase
	{
		#region Member Variables

		private readonly ISplineComputationFactory _splineComputationFactory;
		private readonly ILoggerService _loggerService;
		private readonly INotifyPropertyChangedListener _changeListener;
		private readonly TypeMapper _mapper;
		private PanoramaCurveEditorModel _model;
		/// <summary>
		/// Cached sampling of the untransformed spline; cleared by CalculateData and the
		/// ControlPoints setter, rebuilt in CalculateVisualSplinePoints.
		/// </summary>
		private ISplineComputation _splineComputation;
		/// <summary>
		/// CalculateControlPoints writes this field directly, bypassing the setter so no spline is
		/// reloaded.
		/// </summary>
		private CurvePreSetting _selectedPanoramaCurveName;
		private double _angle;
		private PropertySynchronizer<IMediaFrameModel> _mediaFrameSynchronizer;
		private PointCollection _thicknessSplinePointsCollection;
		private PointCollection _splinePointsCollection;
		private IList<ControlPointViewModel> _controlPoints;
		/// <summary>
		/// Last frame-space translation returned by or assigned to TranslationXY; the setter
		/// compares against it.
		/// </summary>
		private Vector _actualTranslation;
		private bool _isModified;

		#endregion Member Variables

		#region Constructor

		public PanoramaCurveEditorViewModel(PanoramaCurveEditorModel model, ISplineComputationFactory splineComputationFactory,
											ILoggerService loggerService, IMediaFrameViewModelFactory mediaFrameViewModelFactory,
											IOwsEventAggregator eventAggregator, INotifyPropertyChangedListener changeListener)
		{
			PanoramaCurveNames = new ObservableCollection<CurvePreSetting>();
			_changeListener = changeListener;

			// When the patient registration changes, the control points are dropped.
			eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientRegistrationChanged, OwsThreadOption.UIThread);
			_splineComputationFactory = splineComputationFactory;
			_loggerService = loggerService;
			PreviewCommand = new OwsUICommand(HandlePreviewCommand);

			// The casts throw InvalidCastException if the factory returns a view model of another
			// type.
			PanoramaViewModel = (IMediaFrameVolPanoramaViewModel)mediaFrameViewModelFactory.CreateViewModel(model.MediaFramePanoramaModel);
			AxialSliceViewModel = (IMediaFrameViewModelVolSliceProjection)mediaFrameViewModelFactory.CreateViewModel(model.MediaFrameVolumeAxialModel);

			// The default projection drops Z and keeps X and Y unchanged, so frame coordinates
			// equal world X/Y until a caller replaces it.
			WorldToFrame = d => new Point(d.X, d.Y);

			if (!DesignTime.IsInDesignMode)
			{
				this.RegisterForDebug(string.Empty);
			}

			_model = model;

			foreach (var curveName in _model.PanoramaCurveNames)
			{
				// A preset's size comes from its name; "Wide" is checked last.
				var size = "Small";
				// For example, a name holding both "Medium" and "Wide" ends as "Wide", and one
				// holding neither stays "Small".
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

			// To calculate pixel dimensions.
			changeListener.Attach(_model.MediaFrameVolumeAxialModel, m => m.Width, CalculateData);
			changeListener.Attach(_model.MediaFrameVolumeAxialModel, m => m.Height, CalculateData);

			_mapper = new TypeMapper();

			// Runs last because it needs both frame view models and _mapper created above.
			InitViewModels();
		}

		#endregion Constructor

		#region Properties

		public Func<Point3D, Point> WorldToFrame { get; set; }

		public Func<Point, Point3D> FrameToWorld { get; set; }

		/// <summary>
		/// The setter raises a change even when the value is unchanged; thickness and translation
		/// edits set it to true.
		/// </summary>
		public bool IsModified
		{
			get => _isModified;
			set
			{
				_isModified = value;
				RaisePropertyChanged(nameof(IsModified));
			}
		}

		public bool HighPerformanceMode
		{
			get => _model.HighPerformanceMode;
		}

		public ObservableCollection<CurvePreSetting> PanoramaCurveNames { get; }

		public CurvePreSetting SelectedPanoramaCurveName
		{
			get => _selectedPanoramaCurveName;
			set
			{
				// Reassigning the same preset returns here, so it is not reloaded; assigning null
				// raises the change but loads nothing.
				if (_selectedPanoramaCurveName == value)
				{
					return;
				}

				_selectedPanoramaCurveName = value;
				RaisePropertyChanged(nameof(SelectedPanoramaCurveName));
				_selectedPanoramaCurveName?.InvokeOnInstanceIfNotNull((selectedName) => LoadSpline(selectedName.Name));
			}
		}

		public double PanoramaCurveThickness
		{
			get => PanoramaViewModel.Model.Volume.PanoramaCurve.Thickness;
			set
			{
				if (QuatatoFloatingPointExtensions.AlmostEqual(PanoramaViewModel.Model.Volume.PanoramaCurve.Thickness, value))
				{
					return;
				}

				// The axial focus position is saved before the curve is replaced and written back
				// afterwards, so the axial slice keeps its focus across the thickness change.
				var positionChange = AxialSliceViewModel.FocusPoint.Position;

				PanoramaViewModel.Model.Volume.PanoramaCurve = PanoramaViewModel.Model.Volume.PanoramaCurve.ChangeSplineThickness(value);
				AxialSliceViewModel.Model.SetPosition(positionChange);
				// Passing true reuses the cached sampling and rebuilds only the band outline,
				// since thickness does not change the centre line.
				CalculateVisualSplinePoints(true);

				RaisePropertyChanged(nameof(PanoramaCurveThickness));
				IsModified = true;
			}
		}

		public PointCollection SplinePointsCollection
		{
			get => _splinePointsCollection;
			private set => CompareSetRaiseProperty(ref _splinePointsCollection, value, () => SplinePointsCollection);
		}

		public PointCollection ThicknessSplinePointsCollection
		{
			get => _thicknessSplinePointsCollection;
			private set => CompareSetRaiseProperty(ref _thicknessSplinePointsCollection, value, () => ThicknessSplinePointsCollection);
		}

		public IList<ControlPointViewModel> ControlPoints
		{
			get => _controlPoints;
			private set
			{
				// Cleared even if the same list is assigned, forcing a fresh sampling on the next
				// draw.
				_splineComputation = null;
				CompareSetRaiseProperty(ref _controlPoints, value, () => ControlPoints);
			}
		}

		public IOwsUICommand PreviewCommand { get; }

		public IMediaFrameViewModelVolSliceProjection AxialSliceViewModel { get; }

		public IMediaFrameVolPanoramaViewModel PanoramaViewModel { get; }

		public Vector TranslationXY
		{
			get
			{
				// The frame position is the panorama translation plus the axial panning, each
				// taken relative to the projected origin, plus that origin. With the default
				// projection, panning (2,3) and spline translation (5,1) give (7,4).
				var centerPoint = WorldToFrame(new Point3D(0, 0, 0));

				Vector currentAxialPosition = WorldToFrame(new Point3D(_model.MediaFrameVolumeAxialModel.Panning.X, _model.MediaFrameVolumeAxialModel.Panning.Y, 0)) - centerPoint;

				Vector currentLocalTranslation = PanoramaViewModel.Model.Volume.PanoramaCurve.Spline.TranslationXY;

				Vector currentPanoramaTranslation = WorldToFrame(new Point3D(currentLocalTranslation.X, currentLocalTranslation.Y, 0)) - centerPoint;

				_actualTranslation = currentPanoramaTranslation + currentAxialPosition + new Vector(centerPoint.X, centerPoint.Y);

				return _actualTranslation;
			}

			set
			{
				// Without this guard, a value just read from the getter would be sent back through
				// FrameToWorld and rewrite the spline.
				if (_actualTranslation == value) //necessary to not cancel already adjusted spline translations by translation back from frame to world
				{
					return;
				}

				_actualTranslation = value;

				var centerPoint = WorldToFrame(new Point3D(0, 0, 0));

				Vector currentAxialPosition = WorldToFrame(new Point3D(_model.MediaFrameVolumeAxialModel.Panning.X, _model.MediaFrameVolumeAxialModel.Panning.Y, 0)) - centerPoint;

				// Removes the axial panning offset before mapping back to world space; with
				// panning (2,3), a value of (7,4) maps the frame point (5,1).
				var newPanoramaWorldTranslation = FrameToWorld(new Point(_actualTranslation.X - currentAxialPosition.X, _actualTranslation.Y - currentAxialPosition.Y));

				var newPanoramaRegion = PanoramaViewModel.Model.Volume.PanoramaCurve.ChangeSplineTranslation(new Vector(newPanoramaWorldTranslation.X, newPanoramaWorldTranslation.Y));

				SetPanoramaRegion(newPanoramaRegion);

				RaisePropertyChanged(nameof(TranslationXY));
				IsModified = true;
			}
		}

		public double Rotation
		{
			get => _angle;
			set
			{
				// The angle is negated both ways: CalculateRotationAndTranslation sets Rotation to
				// minus RotationZ, and this passes minus that back, so a RotationZ of 15 shows as
				// -15. The region is rewritten before the equality check, so even an unchanged
				// value updates it.
				var newPanoramaRegion = (PanoramaRegion) PanoramaViewModel.Model.Volume.PanoramaCurve.ChangeSplineRotation(-value);
				SetPanoramaRegion(newPanoramaRegion);
				CompareSetRaiseProperty(ref _angle, value, () => Rotation);
			}
		}

		#endregion Properties

		#region Public Methods

		public void CalculateData()
		{
			// Order matters: rotation and translation come first, control points are rebuilt
			// (which clears the cache again), then the centre line and band are resampled from the
			// new region.
			_splineComputation = null;
			CalculateRotationAndTranslation();
			CalculateControlPoints();
			CalculateVisualSplinePoints();
		}

		/// <summary>
		/// The volume is centred on the origin with size voxel count times voxel size per axis; 100
		/// voxels of 0.2 span -10 to 10. All eight corners are projected through WorldToFrame and
		/// their bounding rectangle is returned.
		/// </summary>
		public Rect CalculateVolumeBoundingBox()
		{
			IVolumeModel v = (IVolumeModel) _model.MediaFrameVolumeAxialModel.Volume;

			var sizeX = v.VoxelCountX * v.VoxelSizeX;
			var sizeY = v.VoxelCountY * v.VoxelSizeY;
			var sizeZ = v.VoxelCountZ * v.VoxelSizeZ;

			return new Rect3D(-sizeX / 2, -sizeY / 2, -sizeZ / 2, sizeX, sizeY, sizeZ).GetCornerPoints().Select(WorldToFrame).GetBoundingRect();
		}

		#endregion Public Methods

		#region Private Methods

		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);
			_changeListener.DetachAll();
		}

		/// <summary>
		/// Shared by preset selection and hover preview: the model replaces the spline, then
		/// everything derived from it is recomputed.
		/// </summary>
		private void LoadSpline(string curveName)
		{
			_model.LoadAndSetSpline(curveName);
			CalculateData();
		}

		private void CalculateRotationAndTranslation()
		{
			// Only notifies, so bindings reread the getter, which recomputes the value from the
			// current spline and panning.
			RaisePropertyChanged(nameof(TranslationXY));
			Rotation = -PanoramaViewModel.Model.Volume.PanoramaCurve.Spline.RotationZ;
		}

		private void CalculateControlPoints()
		{
			// Each world control point is projected into the frame, with UpdateSplinePoints as the
			// callback so dragging a point writes back to the spline.
			ControlPoints = PanoramaViewModel.Model.Volume.PanoramaCurve.Spline.ControlPoints.Select(p => new ControlPointViewModel(WorldToFrame(p), UpdateSplinePoints)).OfType<ControlPointViewModel>().ToList();
			var selectedPanoramaCurveName = _model.GetPresetNameFromCurrentControlPoints();

			// When the points match no preset, the previous selection is left as it is.
			if (string.IsNullOrEmpty(selectedPanoramaCurveName))
			{
				return;
			}

			// Yields null if the preset name is not in the list.
			_selectedPanoramaCurveName = PanoramaCurveNames.FirstOrDefault(c => c.Name.Equals(selectedPanoramaCurveName));
			RaisePropertyChanged(nameof(SelectedPanoramaCurveName));
		}

		private void UpdateSplinePoints()
		{
			// Control points go back to world space through FrameToWorld, with Z forced to 0.
			var points = ControlPoints.Select(p => FrameToWorld(p.ConvertedTransformedPosition));
			var panoramaRegion = (PanoramaRegion) PanoramaViewModel.Model.Volume.PanoramaCurve;

			SetPanoramaRegion(panoramaRegion.SetControlPoints(points.Select(p => new Point3D(p.X, p.Y, 0))));

			CalculateVisualSplinePoints();
		}

		private void CalculateVisualSplinePoints(bool onlyThicknessUpdate = false)
		{
			var panoramaRegion = (PanoramaRegion) PanoramaViewModel.Model.Volume.PanoramaCurve;

			if (_splineComputation == null)
			{
				_splineComputation = _splineComputationFactory.Create(panoramaRegion.ChangeSplineTransformation(new Vector(0, 0), 0), 1); //calculate comparable spline
			}

			var thicknessFactor = 0.5; //! alternatively thickness can be calculated by rotating slice by 90 degrees and defining width from top to bottom, but this approach is quicker

			if (!onlyThicknessUpdate)
			{
				// Unless only thickness changed, the sampling is rebuilt every time regardless of
				// the cache.
				_splineComputation = _splineComputationFactory.Create(panoramaRegion.ChangeSplineTransformation(new Vector(0, 0), 0), 1);
				SplinePointsCollection = new PointCollection(_splineComputation.SampledPoints.Select(point => WorldToFrame(point)));
			}

			List<Point3D> positiveThicknessPoints = new List<Point3D>(_splineComputation.SampledPoints.Count);
			List<Point3D> negativeThicknessPoints = new List<Point3D>(_splineComputation.SampledPoints.Count);

			Vector3D offset;
			for (var i = 0; i < _splineComputation.SampledPoints.Count; i++)
			{
				// Each sample is pushed half the thickness along its normal on both sides;
				// thickness 10, normal (0,1) and point (4,2) give (4,-3) and (4,7).
				offset = _splineComputation.SampledNormals[i] * PanoramaCurveThickness * thicknessFactor;

				negativeThicknessPoints.Add(new Point3D(_splineComputation.SampledPoints[i].X - offset.X, _splineComputation.SampledPoints[i].Y - offset.Y, 0));
				positiveThicknessPoints.Add(new Point3D(_splineComputation.SampledPoints[i].X + offset.X, _splineComputation.SampledPoints[i].Y + offset.Y, 0));
			}

			// The positive side is appended in reverse so the outline runs down one edge and back
			// along the other; N samples give 2N+1 polygon points.
			for (var i = positiveThicknessPoints.Count - 1; i >= 0; i--)
			{
				negativeThicknessPoints.Add(positiveThicknessPoints[i]);
			}

			// With no sampled points this index throws ArgumentOutOfRangeException.
			negativeThicknessPoints.Add(negativeThicknessPoints[0]); //close polygon

			ThicknessSplinePointsCollection = new PointCollection(negativeThicknessPoints.Select(point => WorldToFrame(point)));
		}
		#endregion Private Methods

		private void InitViewModels()
		{
			((IMediaFrameViewModel)PanoramaViewModel).Model = _model.MediaFramePanoramaModel;
			((IMediaFrameViewModel)AxialSliceViewModel).Model = _model.MediaFrameVolumeAxialModel;

			_mediaFrameSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
			var syncProps = _mediaFrameSynchronizer;
			// Keeps FocusPoint in step between the panorama and axial models through
			// MappingFunction and the maps defined below.
			syncProps.AddSyncProperty((IMediaFrameModel m) => m.FocusPoint, MappingFunction);
			_mediaFrameSynchronizer.Add(PanoramaViewModel.Model);
			_mediaFrameSynchronizer.Add(AxialSliceViewModel.Model);

			// Axial to panorama: the destination keeps its own ROI X and Y and takes only Z from
			// the source.
			_mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>().Action((src, dest) =>
				{
					Point3D realPos = default;
					realPos.X = dest.FocusPoint.RoiPosition.X;
					realPos.Y = dest.FocusPoint.RoiPosition.Y;
					realPos.Z = src.FocusPoint.RoiPosition.Z;
					dest.SetSplineRoiPosition(realPos);
				});

			_mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>().Action((src, dest) =>
				{
					// Panorama to axial: the axial focus takes the panorama focus position as a
					// whole.
					dest.SetPosition(src.FocusPoint.Position);
				});
		}

		/// <summary>
		/// The old and new values are ignored; the whole source is mapped onto the destination and
		/// the destination's resulting focus point is returned.
		/// </summary>
		private IOwsFocusPoint MappingFunction(IMediaFrameModel src, IMediaFrameModel dest, IOwsFocusPoint oldSrcValue, IOwsFocusPoint newSrcValue, IOwsFocusPoint oldDestValue)
		{
			return _mapper.Map<IMediaFrameModel, IMediaFrameModel>(src, dest).FocusPoint;
		}

		private void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs eventArgs)
		{
			// Assigning through the setter also clears the cached spline sampling.
			ControlPoints = new List<ControlPointViewModel>();
		}

		private void HandlePreviewCommand(object hoveredItem)
		{
			var hoveredCurve = hoveredItem as CurvePreSetting;

			if (hoveredCurve == null)
			{
				return;
			}

			// Only presets from this view model's own list are previewed; the preview loads the
			// spline without changing SelectedPanoramaCurveName.
			if (!PanoramaCurveNames.Contains(hoveredCurve))
			{
				return;
			}

			LoadSpline(hoveredCurve.Name);
		}

		private void SetPanoramaRegion(PanoramaRegion panoramaRegion)
		{
			// The ROI depth is read before the curve changes and restored after, so a new curve
			// keeps the vertical focus while taking the new X and Y.
			var curRoiPosition = PanoramaViewModel.FocusPoint.RoiPosition;

			PanoramaViewModel.Model.Volume.PanoramaCurve = panoramaRegion;

			var newRoiPosition = PanoramaViewModel.FocusPoint.RoiPosition;

			((IMediaFrameModelSplineRoiFocusPoint)PanoramaViewModel.Model).SetSplineRoiPosition(new Point3D(newRoiPosition.X, newRoiPosition.Y, curRoiPosition.Z));
		}
	}
}
