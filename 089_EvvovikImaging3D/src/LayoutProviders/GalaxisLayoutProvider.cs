/*
 * Builds and restores the six-frame Galaxis 3D layout for one volume: a panorama, a perspective 3D
 * view, two curved slices (TSA and LSA), an axial slice and a panorama inspector, all made through
 * the base class's frame factory. Create either builds every frame or adopts a given panorama or
 * 3D frame and builds the rest. InitializeAnnotations then builds the spline computation from the
 * axial volume's panorama curve and links the frames with focus point, rectangle and freehand
 * annotations. An OwsBaseException during creation clears all six frame properties before it
 * propagates. Restore instead picks the frames out of a restored list and only rebuilds the spline
 * and line thicknesses.
 */
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using RestoredFrames = Evvovik.Business.Imaging3D.RestoredFrames;

namespace Evvovik.Imaging3D.LayoutProviders
{
    /// <summary>
    /// Serves both as the provider and, through Layout, as the layout itself, so the frame
    /// properties are shared state that later calls read; they stay null until Create or Restore
    /// fills them.
    /// </summary>
    internal sealed class GalaxisLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IGalaxisLayout>, IGalaxisLayout, IImaging3DLayout
    {
        private readonly ISplineComputationFactory _splineComputationFactory;
        private IMediaFrameVol3DModel _perspective3DVolume;
        private IMediaFrameVolSliceProjection _axialSliceVolume;
        private IMediaFrameVolSliceCurvedModel _tsaVolume;
        private IMediaFrameVolSliceCurvedModel _lsaVolume;
        private IMediaFrameVolPanoramaModel _panoramaVolume;
        private IMediaFramePanoramaInspectorModel _panoramaInspector;
        /// <summary>
        /// Set by InitializeSplineComputation and read by TryAddFreeHandAnnotation; the public
        /// setter lets callers replace it.
        /// </summary>
        private ISplineComputation _defaultSplineComputation;

        #region Constructor
        /// <summary>
        /// The frame factory and logger go to the base class, which supplies the FrameFactory used
        /// throughout.
        /// </summary>
        public GalaxisLayoutProvider(ISplineComputationFactory splineComputationFactory, ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration configuration)
          : base(frameFactory, loggerService, configuration)
        {
            this._splineComputationFactory = splineComputationFactory;
        }
        #endregion

        public Imaging3DLayoutModus Modus => Imaging3DLayoutModus.Galaxis;
        /// <summary>
        /// Builds a new list on each read, so it reflects the current frames, including null
        /// entries for frames not yet created.
        /// </summary>
        public IEnumerable<IMediaFrameVolProjection> MediaFrames => CollectMediaFrames();
        public IMediaFrameVol3DModel Perspective3DVolume
        {
            get => _perspective3DVolume;
            private set => _perspective3DVolume = value;
        }
        public IMediaFrameVolSliceProjection AxialSliceVolume
        {
            get => _axialSliceVolume;
            private set => _axialSliceVolume = value;
        }
        public IMediaFrameVolSliceCurvedModel TsaVolume
        {
            get => _tsaVolume;
            private set => _tsaVolume = value;
        }
        public IMediaFrameVolSliceCurvedModel LsaVolume
        {
            get => _lsaVolume;
            private set => _lsaVolume = value;
        }
        public IMediaFrameVolPanoramaModel PanoramaVolume
        {
            get => _panoramaVolume;
            private set => _panoramaVolume = value;
        }

        public IMediaFramePanoramaInspectorModel PanoramaInspector
        {
            get => _panoramaInspector;
            private set => _panoramaInspector = value;
        }
        public ISplineComputation DefaultSplineComputation
        {
            get => _defaultSplineComputation;
            set => _defaultSplineComputation = value;
        }

        public IGalaxisLayout Layout => this;

        public IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume)
        {
            try
            {
                // All frames are assigned before InitializeAnnotations, because it reads every one
                // of them and builds the spline from the axial frame's volume.
                this.PanoramaVolume = this.FrameFactory.CreatePanoramaFrame(volume);
                this.Perspective3DVolume = this.FrameFactory.CreatePerspective3DFrame(volume);
                // The planar factory returns a general planar frame; the explicit cast to the
                // curved slice type throws InvalidCastException if another type comes back.
                this.TsaVolume = (IMediaFrameVolSliceCurvedModel)this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceTSA);
                this.LsaVolume = (IMediaFrameVolSliceCurvedModel)this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceLSA);
                this.AxialSliceVolume = this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceAxial);
                this.PanoramaInspector = this.CreatePanoramaInspector(volume);
                InitializeAnnotations();
                return CollectMediaFrames();
            }
            catch (OwsBaseException)
            {
                // Clears every frame so a failed build leaves no mix of new and old frames;
                // exceptions of other types skip this and keep whatever was already assigned.
                this.LsaVolume = null;
                this.TsaVolume = null;
                this.PanoramaVolume = null;
                this.PanoramaInspector = null;
                this.AxialSliceVolume = null;
                this.Perspective3DVolume = null;
                throw;
            }
        }

        public IEnumerable<IMediaFrameVolProjection> Create(
          IVolumeModel volume,
          IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            try
            {
                // The existing frame is dereferenced without a null check, so a null argument
                // throws NullReferenceException, which is not an OwsBaseException and skips the
                // cleanup.
                switch (existingMediaFrameToIntegrate.ProjectionType)
                {
                    // For a 3D or thin frame a full new set is built and the slice frames then
                    // take over its display settings; planar and unknown types just get a fresh
                    // set.
                    case VolumeProjectionType.Perspective3D:
                        IEnumerable<IMediaFrameVolProjection> perspectiveIntegration = Create(volume);
                        SynchronizeThinProjectionSettingsOnCreation(existingMediaFrameToIntegrate);
                        return perspectiveIntegration;
                    case VolumeProjectionType.Planar:
                        return Create(volume);
                    case VolumeProjectionType.Thin:
                        IEnumerable<IMediaFrameVolProjection> planarIntegration = Create(volume);
                        SynchronizeThinProjectionSettingsOnCreation(existingMediaFrameToIntegrate);
                        return planarIntegration;
                    case VolumeProjectionType.Panorama:
                        // The as cast yields null if the frame is not a panorama model;
                        // CreateAllLayoutFramesExcept then sees null and creates a new panorama
                        // instead.
                        this.PanoramaVolume = existingMediaFrameToIntegrate as IMediaFrameVolPanoramaModel;
                        CreateAllLayoutFramesExcept(volume, existingMediaFrameToIntegrate);
                        InitializeAnnotations();
                        return CollectMediaFrames();
                    case VolumeProjectionType.Planar3D:
                        // Same adoption as for the panorama: a frame that is not a 3D model
                        // becomes null here and is replaced by a newly created one.
                        this.Perspective3DVolume = existingMediaFrameToIntegrate as IMediaFrameVol3DModel;
                        CreateAllLayoutFramesExcept(volume, existingMediaFrameToIntegrate);
                        InitializeAnnotations();
                        return CollectMediaFrames();
                    default:
                        return Create(volume);
                }
            }
            catch (OwsBaseException)
            {
                this.Perspective3DVolume = null;
                this.AxialSliceVolume = null;
                this.PanoramaInspector = null;
                this.PanoramaVolume = null;
                this.TsaVolume = null;
                this.LsaVolume = null;
                throw;
            }
        }

        /// <summary>
        /// Checks the five volume frame types; the panorama inspector is not checked here.
        /// </summary>
        public bool CanCreate(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer volumeContainer)
        {
            return FrameFactory.CanCreatePanoramaFrame(volumeContainer)
            && FrameFactory.CanCreatePerspective3DFrame(volumeContainer)
            && FrameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar)MFTypes.PlanarSliceTSA)
            && FrameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar)MFTypes.PlanarSliceLSA)
            && FrameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar)MFTypes.PlanarSliceAxial);
        }

        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // The factory cost calls run at once as arguments; Concat only joins their token
            // sequences lazily while the caller enumerates.
            return this.FrameFactory.CalcMemCostCreatePanoramaFrame(volume)
              .Concat<MemCostToken>(this.FrameFactory.CalcMemCostCreatePanoramaFrame(volume)
                .Concat<MemCostToken>(this.FrameFactory.CalcMemCostCreatePerspective3DFrame(volume))
                .Concat<MemCostToken>(this.FrameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceTSA))
                .Concat<MemCostToken>(this.FrameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceLSA))
                .Concat<MemCostToken>(this.FrameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceAxial)));
        }

        /// <summary>
        /// Takes over the six frames restored from a session and rebuilds the spline computation
        /// from the volume's panorama curve (the restored frames already carry their
        /// annotations). The focus point lines get the configured thickness when the configuration
        /// changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null input becomes an empty list instead of throwing.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            this.Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            this.PanoramaInspector = RestoredFrames.Find<IMediaFramePanoramaInspectorModel>(frames);
            this.PanoramaVolume = RestoredFrames.Find<IMediaFrameVolPanoramaModel>(frames);
            // TSA and LSA share the curved slice interface, so a predicate on their frame type
            // tells them apart.
            this.TsaVolume = RestoredFrames.Find<IMediaFrameVolSliceCurvedModel>(frames, type => type is MFTypePlanarSliceTsa);
            this.LsaVolume = RestoredFrames.Find<IMediaFrameVolSliceCurvedModel>(frames, type => type is MFTypePlanarSliceLsa);
            this.AxialSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames, type => type is MFTypePlanarSliceAxial);

            // The spline computation reads the axial frame's volume, so without a restored axial
            // frame neither the spline nor the line thicknesses are touched.
            if (this.AxialSliceVolume != null)
            {
                this.InitializeSplineComputation();

                // Only the axial frame is asked whether an update is due; its answer also applies
                // to the TSA and LSA annotations, each of which may be absent.
                if (this.FocusPointLineThicknessUpdateNecessary(this.AxialSliceVolume))
                {
                    this.UpdateFocuspointLineThicknessForAnnotations(this.AxialSliceVolume.Annotations);
                    if (this.TsaVolume != null)
                    {
                        this.UpdateFocuspointLineThicknessForAnnotations(this.TsaVolume.Annotations);
                    }
                    if (this.LsaVolume != null)
                    {
                        this.UpdateFocuspointLineThicknessForAnnotations(this.LsaVolume.Annotations);
                    }
                }
            }
        }

        /// <summary>
        /// The object must be both a media frame model and an annotation host, or a cast throws;
        /// widget annotations are spared, and ToList gathers the matches first so the annotation
        /// collection is not changed while it is enumerated.
        /// </summary>
        private static void RemoveAnnotationType<T>(object mediaFrameModel) where T : IAnnotationModel => ((IMediaFrameModel)mediaFrameModel).Annotations.OfType<T>().Where(model => !(model is IWidgetAnnotationModel)).ToList().ForEach(annotation => ((IAnnotationHost)mediaFrameModel).RemoveAnnotation((IAnnotationModel)annotation));

        private static MediaAnchor GetTransformedMediaAnchor(
          Point3D anchor,
          System.Windows.Media.Media3D.Matrix3D matrix)
        {
            // The point is transformed with the full matrix, translation included, while the unit
            // Z direction goes through Matrix3D.Transform(Vector3D), which ignores translation, so
            // the normal is only rotated and scaled.
            return new MediaAnchor(matrix.Transform(anchor), matrix.Transform(new Vector3D(0.0, 0.0, 1.0)));
        }

        private void CreateAllLayoutFramesExcept(
          IVolumeModel volume,
          IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            // Each frame is recreated unless it is the very frame being integrated, compared by
            // reference; a frame left from an earlier build is replaced as well.
            if (this.PanoramaVolume == null || (object)this.PanoramaVolume != existingMediaFrameToIntegrate)
                this.PanoramaVolume = this.FrameFactory.CreatePanoramaFrame(volume);
            if (this.Perspective3DVolume == null || (object)this.Perspective3DVolume != existingMediaFrameToIntegrate)
                this.Perspective3DVolume = this.FrameFactory.CreatePerspective3DFrame(volume);
            if (this.TsaVolume == null || (object)this.TsaVolume != existingMediaFrameToIntegrate)
                this.TsaVolume = (IMediaFrameVolSliceCurvedModel)this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceTSA);
            if (this.LsaVolume == null || (object)this.LsaVolume != existingMediaFrameToIntegrate)
                this.LsaVolume = (IMediaFrameVolSliceCurvedModel)this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceLSA);
            if (this.AxialSliceVolume == null || (object)this.AxialSliceVolume != existingMediaFrameToIntegrate)
                this.AxialSliceVolume = (IMediaFrameVolSliceProjection)this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceAxial);
            // The inspector is rebuilt unconditionally, as it is never the adopted frame.
            this.PanoramaInspector = CreatePanoramaInspector(volume);
        }

        private void SynchronizeThinProjectionSettingsOnCreation(
          IMediaFrameModel existingMediaFrame)
        {
            // Requires the slice frames and the inspector to exist, as they do right after
            // Create(volume). Brightness, contrast and gamma go to the axial, TSA, LSA and
            // inspector frames; the panorama and 3D frames keep their own values.
            this.AxialSliceVolume.Brightness = existingMediaFrame.Brightness;
            this.TsaVolume.Brightness = existingMediaFrame.Brightness;
            this.LsaVolume.Brightness = existingMediaFrame.Brightness;
            this.PanoramaInspector.Brightness = existingMediaFrame.Brightness;
            this.AxialSliceVolume.Contrast = existingMediaFrame.Contrast;
            this.TsaVolume.Contrast = existingMediaFrame.Contrast;
            this.LsaVolume.Contrast = existingMediaFrame.Contrast;
            this.PanoramaInspector.Contrast = existingMediaFrame.Contrast;
            this.AxialSliceVolume.Gamma = existingMediaFrame.Gamma;
            this.TsaVolume.Gamma = existingMediaFrame.Gamma;
            this.LsaVolume.Gamma = existingMediaFrame.Gamma;
            this.PanoramaInspector.Gamma = existingMediaFrame.Gamma;
            VelnoLin.Tools.Types.IOwsReadOnlyList<VelnoLin.Business.MediaManagement.Contracts.Filters.IFilterChainElement> filters = existingMediaFrame.Filters;
            // Filters are added only to frames whose filter chain is empty, so chains that already
            // hold filters are left as they are; the early return below merely skips the inspector
            // when it has filters.
            if (this.AxialSliceVolume.Filters.Count == 0)
                this.AxialSliceVolume.Add(filters);
            if (this.TsaVolume.Filters.Count == 0)
                this.TsaVolume.Add(filters);
            if (this.LsaVolume.Filters.Count == 0)
                this.LsaVolume.Add(filters);
            if (this.PanoramaInspector.Filters.Count != 0)
                return;
            this.PanoramaInspector.Add(filters);
        }

        private IMediaFramePanoramaInspectorModel CreatePanoramaInspector(
          IVolumeModel volume)
        {
            IMediaFramePanoramaInspectorModel panoramaInspector = this.FrameFactory.CreatePanoramaInspector(volume);
            // A plain planar slice frame is created only to read its default brightness, contrast
            // and gamma, which the inspector takes over; that frame is not kept.
            IMediaFrameVolSliceProjection frameVolSliceProjection = (IMediaFrameVolSliceProjection)this.FrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSlice);
            panoramaInspector.Brightness = frameVolSliceProjection.Brightness;
            panoramaInspector.Contrast = frameVolSliceProjection.Contrast;
            double num = frameVolSliceProjection.Gamma;
            panoramaInspector.Gamma = num;
            return panoramaInspector;
        }

        /// <summary>
        /// Returns a new list in a fixed order: 3D, axial, panorama, inspector, TSA, LSA.
        /// </summary>
        private IEnumerable<IMediaFrameVolProjection> CollectMediaFrames() => (IEnumerable<IMediaFrameVolProjection>)new List<IMediaFrameVolProjection>()
    {
      (IMediaFrameVolProjection) this.Perspective3DVolume,
      (IMediaFrameVolProjection) this.AxialSliceVolume,
      (IMediaFrameVolProjection) this.PanoramaVolume,
      (IMediaFrameVolProjection) this.PanoramaInspector,
      (IMediaFrameVolProjection) this.TsaVolume,
      (IMediaFrameVolProjection) this.LsaVolume
    };

        private void TryAddFocusPointAnnotation(double focusPointLineThickness)
        {
            // Each curved slice shows the other's position as a colored dotted rectangle; the
            // axial frame shows both as shadowed solid rectangles.
            this.TryAddAnnotation((IAnnotationHost)this.LsaVolume, (IAnnotationModel)this.CreateRectangleAnnotationModel((IMediaFrameVolSliceProjection)this.TsaVolume, RectangleAnnotationAppearance.Colored, DashStyles.Dot, focusPointLineThickness));
            this.TryAddAnnotation((IAnnotationHost)this.TsaVolume, (IAnnotationModel)this.CreateRectangleAnnotationModel((IMediaFrameVolSliceProjection)this.LsaVolume, RectangleAnnotationAppearance.Colored, DashStyles.Dot, focusPointLineThickness));
            this.TryAddAnnotation((IAnnotationHost)this.AxialSliceVolume, (IAnnotationModel)this.CreateRectangleAnnotationModel((IMediaFrameVolSliceProjection)this.TsaVolume, RectangleAnnotationAppearance.Shadowed, DashStyles.Solid, focusPointLineThickness));
            this.TryAddAnnotation((IAnnotationHost)this.AxialSliceVolume, (IAnnotationModel)this.CreateRectangleAnnotationModel((IMediaFrameVolSliceProjection)this.LsaVolume, RectangleAnnotationAppearance.Shadowed, DashStyles.Solid, focusPointLineThickness));
            // The 3D view shows only the TSA rectangle and uses a fixed thickness of 4.0 instead
            // of the configured one.
            this.TryAddAnnotation((IAnnotationHost)this.Perspective3DVolume, (IAnnotationModel)this.CreateRectangleAnnotationModel((IMediaFrameVolSliceProjection)this.TsaVolume, RectangleAnnotationAppearance.Shadowed, DashStyles.Solid, 4.0));
        }

        private void TryAddFreeHandAnnotation()
        {
            // Uses the LSA frame's volume pose, which the other frames share as they were built
            // from the same volume.
            Matrix3D matrix = this.LsaVolume.Volume.PatientPoseRelativeToDevice.ToMatrix();
            // Inverse of the patient pose relative to the device; Invert throws
            // InvalidOperationException if the matrix is not invertible.
            matrix.Invert();
            // The yellow path follows the spline at the LSA focus point's ROI position.
            IEnumerable<Point3D> source = this.DefaultSplineComputation.CreateFreehandAnnotationPoints(this.LsaVolume.FocusPoint.RoiPosition);
            double panoramaThickness = ((PanoramaRegion)this.LsaVolume.Volume.PanoramaCurve).Thickness;
            double toothDepth = this.LsaVolume.FocusPoint.Position.Z;
            // The hull takes half the panorama region's thickness and the focus point's Z as
            // depth; a thickness of 10.0, for example, passes 5.0.
            IList<Point3D> hullPoints = this.DefaultSplineComputation.CreatePointsForSplineHull(panoramaThickness / 2.0, toothDepth);
            // The first two sequences are equal but separate deferred Selects, so each hull
            // transform runs again whenever its annotation enumerates it.
            IEnumerable<MediaAnchor> anchors1 = hullPoints.Select(p => GalaxisLayoutProvider.GetTransformedMediaAnchor(p, matrix));
            IEnumerable<MediaAnchor> anchors2 = hullPoints.Select(p => GetTransformedMediaAnchor(p, matrix));
            IEnumerable<MediaAnchor> anchors3 = source.Select(p => GetTransformedMediaAnchor(p, matrix));
            // Fixed GUIDs give these three annotations the same identities every time this method
            // runs.
            this.TryAddAnnotation((IAnnotationHost)this.Perspective3DVolume, (IAnnotationModel)new FreeHandAnnotationModel(anchors3, Colors.Yellow)
            {
                Thickness = 4.0,
                Guid = System.Guid.Parse("F53BCD1A-9D0F-41CE-BBD1-99B5ECD092BC")
            });
            this.TryAddAnnotation((IAnnotationHost)this.Perspective3DVolume, (IAnnotationModel)new FreeHandAnnotationModel(anchors1, Colors.DarkGray)
            {
                Thickness = 2.0,
                Guid = System.Guid.Parse("5399F528-3F63-4217-85B3-1B30E9E74407")
            });
            // The axial frame gets only the hull, drawn thinner than in the 3D view.
            this.TryAddAnnotation((IAnnotationHost)this.AxialSliceVolume, (IAnnotationModel)new FreeHandAnnotationModel(anchors2, Colors.DarkGray)
            {
                Thickness = 1.0,
                Guid = System.Guid.Parse("2647A60E-F1A2-4956-81A3-B8086A2D11B8")
            });
        }

        private void InitializeAnnotations()
        {
            // The spline must exist before TryAddFreeHandAnnotation reads it, so this runs first.
            InitializeSplineComputation();
            double focusPointLineThickness = GetConfiguredFocusPointLineThickness();
            // The second line width is one above the configured one; a configured 2.0 gives 2.0
            // and 3.0.
            double focusPointLineThickness1 = focusPointLineThickness + 1.0;
            // Only the axial frame gets the enhanced appearance; TSA and LSA use the default
            // appearance and differ in the first two flags.
            this.TryAddAnnotation((IAnnotationHost)this.AxialSliceVolume, (IAnnotationModel)new FocusPointAnnotationModel(false, false, true, focusPointLineThickness, focusPointLineThickness1, 10.0, 40.0, false)
            {
                Appearance = FocusPointAppearance.Enhanced
            });
            this.TryAddAnnotation((IAnnotationHost)this.TsaVolume, (IAnnotationModel)new FocusPointAnnotationModel(true, false, false, focusPointLineThickness, focusPointLineThickness1, 10.0, 40.0, false));
            this.TryAddAnnotation((IAnnotationHost)this.LsaVolume, (IAnnotationModel)new FocusPointAnnotationModel(true, false, false, focusPointLineThickness, focusPointLineThickness1, 10.0, 40.0, false));
            this.TryAddFocusPointAnnotation(focusPointLineThickness);
            this.TryAddFreeHandAnnotation();
        }

        /// <summary>
        /// Reads the panorama curve from the axial frame's volume, so the axial frame must be set
        /// first; the cast throws if the curve is not a PanoramaRegion.
        /// </summary>
        private void InitializeSplineComputation() => this.DefaultSplineComputation = this._splineComputationFactory.Create((PanoramaRegion)this.AxialSliceVolume.Volume.PanoramaCurve, 0.4);
    }
}
