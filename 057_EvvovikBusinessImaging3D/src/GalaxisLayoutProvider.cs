/*
 * Builds and keeps a six-frame layout over one volume: a perspective 3D view, an axial slice, a
 * panorama, a panorama inspector and two curved slices (TSA and LSA). Create makes the frames
 * through the frame factory, either all new or around an existing frame that is reused in its slot
 * or whose display settings are copied over. It then builds a spline computation from the axial
 * slice's panorama curve and cross-links annotations between the frames. Restore takes frames from
 * a list instead of creating them. If creation throws an OwsBaseException, every frame property is
 * reset to null before the exception propagates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Acts as both the provider and the layout: Layout returns this instance, so the frame
    /// properties read through IGalaxisLayout are the ones the latest Create or Restore set.
    /// </summary>
    internal sealed class GalaxisLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IGalaxisLayout>, IGalaxisLayout
    {
        /// <summary>
        /// Passed to the spline computation factory together with the axial volume's panorama curve
        /// each time InitializeSplineComputation runs.
        /// </summary>
        private const double SPLINE_COMPUTATION_SAMPLING = 0.4;
        private readonly ISplineComputationFactory _splineComputationFactory;

        public GalaxisLayoutProvider(ISplineComputationFactory splineComputationFactory,
            ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, IOwsCategorizedConfiguration configuration)
            : base(frameFactory, loggerService, configuration)
        {
            _splineComputationFactory = splineComputationFactory;
        }

        public Imaging3DLayoutModus Modus => Imaging3DLayoutModus.GalaxisWithThinProjections;

        public double MinWidth => SharedProperties.MinMediaFrameWidth;
        public double MinHeight => SharedProperties.MinMediaFrameHeight;

        /// <summary>
        /// Rebuilt from the current properties on every read, so after a failed Create it yields
        /// six null entries.
        /// </summary>
        public IEnumerable<IMediaFrameModel> MediaFrames => CollectMediaFrames();

        /// <summary>
        /// The cast maps by numeric value, so both enums must give the galaxis mode the same
        /// underlying number.
        /// </summary>
        CommonImaging3D.Imaging3DLayoutModus CommonImaging3D.IImaging3DLayout.Modus => (CommonImaging3D.Imaging3DLayoutModus)Modus;

        /// <summary>
        /// OfType keeps only frames implementing IMediaFrameVolProjection and also drops null
        /// entries.
        /// </summary>
        IEnumerable<IMediaFrameVolProjection> CommonImaging3D.IImaging3DLayout.MediaFrames => MediaFrames.OfType<IMediaFrameVolProjection>();

        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }
        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }
        public IMediaFrameVolSliceCurvedModel TsaVolume { get; private set; }
        public IMediaFrameVolSliceCurvedModel LsaVolume { get; private set; }
        public IMediaFrameVolPanoramaModel PanoramaVolume { get; private set; }
        public IMediaFramePanoramaInspectorModel PanoramaInspector { get; private set; }
        /// <summary>
        /// Overwritten by InitializeSplineComputation on every Create and on Restore when an axial
        /// slice is found.
        /// </summary>
        public ISplineComputation DefaultSplineComputation { get; set; }
        public IGalaxisLayout Layout => this;

        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            // The TSA and LSA casts require the factory to return curved slice models for those
            // frame types.
            try
            {
                PanoramaVolume = FrameFactory.CreatePanoramaFrame(volume);
                Perspective3DVolume = FrameFactory.CreatePerspective3DFrame(volume);
                TsaVolume = (IMediaFrameVolSliceCurvedModel)FrameFactory.CreatePlanarFrame(volume,
                    MFTypes.PlanarSliceTSA);
                LsaVolume = (IMediaFrameVolSliceCurvedModel)FrameFactory.CreatePlanarFrame(volume,
                    MFTypes.PlanarSliceLSA);
                AxialSliceVolume = FrameFactory.CreatePlanarFrame(volume,
                    MFTypes.PlanarSliceAxial);
                // The inspector is created after the planar frames and takes its display settings
                // from a separate planar slice.
                PanoramaInspector = CreatePanoramaInspector(volume);
                // Must come after all frames are assigned, because the annotations link the frames
                // to each other and the spline needs the axial slice.
                InitializeAnnotations();
                return CollectMediaFrames();
            }
            catch (OwsBaseException)
            {
                // Clearing every slot means a later CollectMediaFrames or Layout read cannot hand
                // out a half-built layout.
                LsaVolume = null;
                TsaVolume = null;
                PanoramaVolume = null;
                PanoramaInspector = null;
                AxialSliceVolume = null;
                Perspective3DVolume = null;
                throw;
            }
        }

        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume,
            IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            try
            {
                // Standard and Thin projections get a fresh layout plus the existing frame's
                // display settings; 2D and any unlisted type ignore the existing frame; Pan and 3D
                // frames are reused in their own slot.
                switch (existingMediaFrameToIntegrate.ProjectionType)
                {
                    case VolumeProjectionType.VolumeStandard:
                        var result = Create(volume);
                        SynchronizeThinProjectionSettingsOnCreation(existingMediaFrameToIntegrate);
                        return result;
                    case VolumeProjectionType.Volume2D:
                        return Create(volume);
                    case VolumeProjectionType.VolumeThin:
                        var frames = Create(volume);
                        SynchronizeThinProjectionSettingsOnCreation(existingMediaFrameToIntegrate);
                        return frames;
                    case VolumeProjectionType.VolumePan:
                        // If the frame is not a panorama model, the as-cast yields null and
                        // CreateAllLayoutFramesExcept then creates a new panorama for that slot.
                        PanoramaVolume = existingMediaFrameToIntegrate as IMediaFrameVolPanoramaModel;
                        CreateAllLayoutFramesExcept(volume, existingMediaFrameToIntegrate);
                        InitializeAnnotations();
                        return CollectMediaFrames();
                    case VolumeProjectionType.Volume3D:
                        Perspective3DVolume = existingMediaFrameToIntegrate as IMediaFrameVol3DModel;
                        CreateAllLayoutFramesExcept(volume, existingMediaFrameToIntegrate);
                        InitializeAnnotations();
                        return CollectMediaFrames();
                    default:
                        return Create(volume);
                }
            }
            catch (OwsBaseException)
            {
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                PanoramaInspector = null;
                PanoramaVolume = null;
                TsaVolume = null;
                LsaVolume = null;
                throw;
            }
        }

        public bool CanCreate(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer volumeContainer)
        {
            // Short-circuits at the first frame kind the factory cannot build from the container.
            return FrameFactory.CanCreatePanoramaFrame(volumeContainer) &&
                   FrameFactory.CanCreatePerspective3DFrame(volumeContainer) &&
                   FrameFactory.CanCreatePlanarFrame(volumeContainer, MFTypes.PlanarSliceTSA) &&
                   FrameFactory.CanCreatePlanarFrame(volumeContainer, MFTypes.PlanarSliceLSA) &&
                   FrameFactory.CanCreatePlanarFrame(volumeContainer, MFTypes.PlanarSliceAxial);
        }

        public IEnumerable<VelnoLin.Tools.Extensions.Memory.MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // Each factory call runs here; the joined token sequence is enumerated only when the
            // caller iterates it.
            return FrameFactory.CalcMemCostCreatePanoramaFrame(volume).Concat(
                FrameFactory.CalcMemCostCreatePanoramaFrame(volume)).
                Concat(FrameFactory.CalcMemCostCreatePerspective3DFrame(volume)).
                Concat(FrameFactory.CalcMemCostCreatePlanarFrame(volume,
                    MFTypes.PlanarSliceTSA)).Concat(FrameFactory.CalcMemCostCreatePlanarFrame(volume,
                        MFTypes.PlanarSliceLSA))
                        .Concat(FrameFactory.CalcMemCostCreatePlanarFrame(volume,
                            MFTypes.PlanarSliceAxial));
        }

        /// <summary>
        /// Takes over the six frames restored from a session and rebuilds the spline computation
        /// from the volume's panorama curve (the restored frames already carry their
        /// annotations). The focus point lines get the configured thickness when the configuration
        /// changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null argument is turned into an empty list so Find always receives a list.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            PanoramaInspector = RestoredFrames.Find<IMediaFramePanoramaInspectorModel>(frames);
            PanoramaVolume = RestoredFrames.Find<IMediaFrameVolPanoramaModel>(frames);
            // TSA and LSA share one model interface, so the predicate on the frame type tells them
            // apart.
            TsaVolume = RestoredFrames.Find<IMediaFrameVolSliceCurvedModel>(frames, type => type is MFTypePlanarSliceTsa);
            LsaVolume = RestoredFrames.Find<IMediaFrameVolSliceCurvedModel>(frames, type => type is MFTypePlanarSliceLsa);
            AxialSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames,
                type => type is MFTypePlanarSliceAxial);

            // Without an axial slice the spline computation is not rebuilt and
            // DefaultSplineComputation keeps whatever it held before.
            if (AxialSliceVolume != null)
            {
                InitializeSplineComputation();

                // The decision is taken from the axial slice alone and then applied to the curved
                // slices too.
                if (FocusPointLineThicknessUpdateNecessary(AxialSliceVolume))
                {
                    UpdateFocuspointLineThicknessForAnnotations(AxialSliceVolume.Annotations);
                    if (TsaVolume != null)
                    {
                        UpdateFocuspointLineThicknessForAnnotations(TsaVolume.Annotations);
                    }
                    if (LsaVolume != null)
                    {
                        UpdateFocuspointLineThicknessForAnnotations(LsaVolume.Annotations);
                    }
                }
            }
        }

        private static void RemoveAnnotationType<T>(IMediaFrameModel mediaFrameModel) where T : IAnnotationModel
        {
            // ToList takes a snapshot first, so removing annotations does not modify the
            // collection being enumerated.
            mediaFrameModel.Annotations.OfType<T>().ToList().ForEach(annotation => mediaFrameModel.RemoveAnnotation(annotation));
        }

        private static MediaAnchor GetTransformedMediaAnchor(Point3D anchor, Matrix3D matrix)
        {
            // WPF's Vector3D transform ignores translation: a matrix translating by (5,0,0) maps
            // anchor (1,2,3) to (6,2,3) while the direction (0,0,1) stays unchanged.
            return new MediaAnchor(matrix.Transform(anchor), matrix.Transform(new Vector3D(0.0, 0.0, 1.0)));
        }

        private void CreateAllLayoutFramesExcept(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            // Uses reference comparison: any slot not holding the existing frame is recreated, so
            // with a reused panorama the 3D frame from an earlier call is still replaced.
            if (PanoramaVolume == null || PanoramaVolume != existingMediaFrameToIntegrate)
            {
                PanoramaVolume = FrameFactory.CreatePanoramaFrame(volume);
            }
            if (Perspective3DVolume == null || Perspective3DVolume != existingMediaFrameToIntegrate)
            {
                Perspective3DVolume = FrameFactory.CreatePerspective3DFrame(volume);
            }
            if (TsaVolume == null || TsaVolume != existingMediaFrameToIntegrate)
            {
                TsaVolume = (IMediaFrameVolSliceCurvedModel)FrameFactory.CreatePlanarFrame(volume,
                    MFTypes.PlanarSliceTSA);
            }
            if (LsaVolume == null || LsaVolume != existingMediaFrameToIntegrate)
            {
                LsaVolume = (IMediaFrameVolSliceCurvedModel)FrameFactory.CreatePlanarFrame(volume,
                    MFTypes.PlanarSliceLSA);
            }

            if (AxialSliceVolume == null || AxialSliceVolume != existingMediaFrameToIntegrate)
            {
                AxialSliceVolume = FrameFactory.CreatePlanarFrame(volume,
                    MFTypes.PlanarSliceAxial);
            }
            // The inspector is always rebuilt, since no projection type reuses it.
            PanoramaInspector = CreatePanoramaInspector(volume);
        }

        private void SynchronizeThinProjectionSettingsOnCreation(IMediaFrameModel existingMediaFrame)
        {
            // Only the four slice-type frames receive the settings; the panorama and 3D frames
            // keep their own.
            AxialSliceVolume.Brightness = existingMediaFrame.Brightness;
            TsaVolume.Brightness = existingMediaFrame.Brightness;
            LsaVolume.Brightness = existingMediaFrame.Brightness;
            PanoramaInspector.Brightness = existingMediaFrame.Brightness;

            AxialSliceVolume.Contrast = existingMediaFrame.Contrast;
            TsaVolume.Contrast = existingMediaFrame.Contrast;
            LsaVolume.Contrast = existingMediaFrame.Contrast;
            PanoramaInspector.Contrast = existingMediaFrame.Contrast;

            AxialSliceVolume.Gamma = existingMediaFrame.Gamma;
            TsaVolume.Gamma = existingMediaFrame.Gamma;
            LsaVolume.Gamma = existingMediaFrame.Gamma;
            PanoramaInspector.Gamma = existingMediaFrame.Gamma;

            var filterList = existingMediaFrame.Filters;

            // Filters are added only to frames that have none yet, so filters a frame already got
            // from the factory are not doubled or replaced.
            if (AxialSliceVolume.Filters.Count == 0)
            {
                AxialSliceVolume.Add(filterList);
            }
            if (TsaVolume.Filters.Count == 0)
            {
                TsaVolume.Add(filterList);
            }
            if (LsaVolume.Filters.Count == 0)
            {
                LsaVolume.Add(filterList);
            }
            if (PanoramaInspector.Filters.Count == 0)
            {
                PanoramaInspector.Add(filterList);
            }
        }

        private IMediaFramePanoramaInspectorModel CreatePanoramaInspector(IVolumeModel volume)
        {
            // The planar slice here only supplies default brightness, contrast and gamma and is
            // not kept in the layout.
            var panoramaInspector = FrameFactory.CreatePanoramaInspector(volume);
            var planarFrame = FrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSlice);
            panoramaInspector.Brightness = planarFrame.Brightness;
            panoramaInspector.Contrast = planarFrame.Contrast;
            panoramaInspector.Gamma = planarFrame.Gamma;
            return panoramaInspector;
        }

        private IEnumerable<IMediaFrameModel> CollectMediaFrames()
        {
            // A new list each call in a fixed order, so callers cannot change the frame properties
            // through it.
            return new List<IMediaFrameModel>
            {
                Perspective3DVolume,
                AxialSliceVolume,
                PanoramaVolume,
                PanoramaInspector,
                TsaVolume,
                LsaVolume,
            };

        }

        private void TryAddFocusPointAnnotation(double focusPointLineThickness)
        {
            // Each call puts on the first frame a rectangle built from the second, so each curved
            // slice shows the other's position.
            TryAddAnnotation(LsaVolume,
                CreateRectangleAnnotationModel(TsaVolume, RectangleAnnotationAppearance.RoiLsaPositionOnTsa,
                    DashStyles.Dot, focusPointLineThickness));

            TryAddAnnotation(TsaVolume,
                CreateRectangleAnnotationModel(LsaVolume, RectangleAnnotationAppearance.RoiLsaPositionOnTsa,
                    DashStyles.Dot, focusPointLineThickness));

            // The axial slice gets solid rectangles for both curved slices.
            TryAddAnnotation(AxialSliceVolume,
                CreateRectangleAnnotationModel(TsaVolume, RectangleAnnotationAppearance.Default, DashStyles.Solid,
                    focusPointLineThickness));

            TryAddAnnotation(AxialSliceVolume,
                CreateRectangleAnnotationModel(LsaVolume, RectangleAnnotationAppearance.Default, DashStyles.Solid,
                    focusPointLineThickness));

            // The 3D view uses a fixed thickness of 4 instead of the configured focus point line
            // thickness.
            TryAddAnnotation(Perspective3DVolume,
                CreateRectangleAnnotationModel(TsaVolume, RectangleAnnotationAppearance.Default, DashStyles.Solid,
                    4));
        }

        private void TryAddFreeHandAnnotation()
        {
            // Every anchor below, including the hull points, is converted with the LSA frame's
            // view transformation into the volume space the annotations use.
            var transformation = LsaVolume.EffectiveVolumeViewTransformation.ToMatrix();
            var lsaSplineAnchors = DefaultSplineComputation.CreateFreehandAnnotationPoints(LsaVolume.FocusPoint.RoiPosition);

            var splineComputation = DefaultSplineComputation;
            // Example: a panorama region 10 thick gives a hull offset of 5 on each side of the
            // curve, at the focus point's Z height.
            var halfThickness = LsaVolume.EffectivePanoramaRegion.Thickness / 2;
            var focusPointZ = LsaVolume.FocusPoint.Position.Z;
            // Reads DefaultSplineComputation, which InitializeSplineComputation must already have
            // set.
            var ytsaSplineAnchors = splineComputation.CreatePointsForSplineHull(halfThickness, focusPointZ);

            // The fixed Guids give each of the three annotations the same identity every time they
            // are created.
            TryAddAnnotation(Perspective3DVolume, new FreeHandAnnotationModel(lsaSplineAnchors.Select(p=> GetTransformedMediaAnchor(p, transformation)), Colors.Yellow) { Thickness = 4, Guid = Guid.Parse("F53BCD1A-9D0F-41CE-BBD1-99B5ECD092BC") });
            // The same hull anchors are drawn on the 3D view with thickness 2 and on the axial
            // slice with thickness 1.
            TryAddAnnotation(Perspective3DVolume, new FreeHandAnnotationModel(ytsaSplineAnchors.Select(p => GetTransformedMediaAnchor(p, transformation)), Colors.DarkGray) { Thickness = 2, Guid = Guid.Parse("5399F528-3F63-4217-85B3-1B30E9E74407") });
            TryAddAnnotation(AxialSliceVolume, new FreeHandAnnotationModel(ytsaSplineAnchors.Select(p => GetTransformedMediaAnchor(p, transformation)), Colors.DarkGray) { Thickness = 1, Guid = Guid.Parse("2647A60E-F1A2-4956-81A3-B8086A2D11B8") });
        }

        private void InitializeAnnotations()
        {
            // Runs first because TryAddFreeHandAnnotation reads DefaultSplineComputation.
            InitializeSplineComputation();

            var focusPointLineThickness = GetConfiguredFocusPointLineThickness();
            // The hitbox is one unit wider than the drawn line: a configured thickness of 2 gives
            // a hitbox of 3.
            var focusPointHitboxLineThickness = focusPointLineThickness + 1;
            // Only the axial focus point sets an explicit appearance; the TSA and LSA ones differ
            // from it in the first two flags.
            TryAddAnnotation(AxialSliceVolume,
                new FocusPointAnnotationModel(false, false, true, focusPointLineThickness,
                    focusPointHitboxLineThickness, 10, 40, false) { Appearance = FocusPointAppearance.Default });
            TryAddAnnotation(TsaVolume,
                new FocusPointAnnotationModel(true, false, false, focusPointLineThickness,
                    focusPointHitboxLineThickness, 10, 40, false));
            TryAddAnnotation(LsaVolume,
                new FocusPointAnnotationModel(true, false, false, focusPointLineThickness,
                    focusPointHitboxLineThickness, 10, 40, false));

            // Rectangles and freehand curves are added after the focus points, once every frame
            // already carries its own marker.
            TryAddFocusPointAnnotation(focusPointLineThickness);
            TryAddFreeHandAnnotation();
        }

        private void InitializeSplineComputation()
        {
            // Needs AxialSliceVolume to be set; the new computation replaces any earlier one.
            DefaultSplineComputation = _splineComputationFactory.Create(
                AxialSliceVolume.Volume.PanoramaCurve, SPLINE_COMPUTATION_SAMPLING);
        }
    }
}
