/*
 * Builds and restores the four-frame MPR layout: a perspective 3D frame plus axial, coronal and
 * sagittal planar slice frames, all made by the shared frame factory. The provider is its own
 * layout, so Layout returns this and MediaFrames reflects whatever the last Create or Restore
 * stored in the four fields. Create adds a focus-point annotation to each slice, plus three
 * reference rectangles for the slices on the 3D frame. Restore reuses frames from a session and
 * refreshes focus-point line thickness only when it differs from the configuration. CanCreate and
 * CalcCreateMemCost check and price the same four frames.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Business.Imaging3D.Contracts;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    internal sealed class MprLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IMprLayout>, IMprLayout,
        IImaging3DLayout
    {
        /// <summary>
        /// These four fields back both the layout properties and CollectMediaFrames; they are null
        /// until Create or Restore fills them.
        /// </summary>
        private IMediaFrameVol3DModel _mediaFramePerspective3DModel;
        private IMediaFrameVolSliceProjection _mediaFrameSliceAxial;
        private IMediaFrameVolSliceProjection _mediaFrameSliceCoronal;
        private IMediaFrameVolSliceProjection _mediaFrameSliceSagittal;

        public MprLayoutProvider(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService,
            IOwsCategorizedConfiguration configuration) : base(frameFactory, loggerService, configuration)
        {
        }

        public Imaging3DLayoutModus Modus => Imaging3DLayoutModus.MPR;

        public double MinWidth => SharedProperties.MinMediaFrameWidth;
        public double MinHeight => SharedProperties.MinMediaFrameHeight;

        /// <summary>
        /// Evaluated on every read: it returns a new list built from the current fields, which may
        /// contain nulls.
        /// </summary>
        public IEnumerable<IMediaFrameModel> MediaFrames => CollectMediaFrames();

        /// <summary>
        /// Casts by underlying value, so the common contract's enum must define MPR with the same
        /// number.
        /// </summary>
        CommonImaging3D.Imaging3DLayoutModus CommonImaging3D.IImaging3DLayout.Modus => (CommonImaging3D.Imaging3DLayoutModus)Modus;

        /// <summary>
        /// OfType drops null entries as well as frames that are not projections.
        /// </summary>
        IEnumerable<IMediaFrameVolProjection> CommonImaging3D.IImaging3DLayout.MediaFrames => MediaFrames.OfType<IMediaFrameVolProjection>();

        public IMediaFrameVol3DModel Perspective3DVolume => _mediaFramePerspective3DModel;

        public IMediaFrameVolSliceProjection AxialSliceVolume => _mediaFrameSliceAxial;

        public IMediaFrameVolSliceProjection CoronalSliceVolume => _mediaFrameSliceCoronal;

        public IMediaFrameVolSliceProjection SagittalSliceVolume => _mediaFrameSliceSagittal;

        /// <summary>
        /// Because the provider doubles as the layout, LayoutHelper reads the new frames from the
        /// same fields Create just set.
        /// </summary>
        public IMprLayout Layout => this;

        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            try
            {
                // All four frames are created before any annotation is added, because the
                // rectangles on the 3D frame reference the slice frames.
                _mediaFramePerspective3DModel = FrameFactory.CreatePerspective3DFrame(volume);
                _mediaFrameSliceAxial =
                    FrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
                _mediaFrameSliceCoronal =
                    FrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceCoronal);
                _mediaFrameSliceSagittal =
                    FrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceSagittal);

                // One thickness value is shared by all three focus points, with the interactor
                // line one unit thicker; for example 1.0 and 2.0.
                var lineThickness = GetConfiguredFocusPointLineThickness();
                var interactorThickness = lineThickness + 1.0;
                TryAddAnnotation(_mediaFrameSliceAxial,
                    new FocusPointAnnotationModel(false, false, false, lineThickness, interactorThickness, 10, 40, false));
                TryAddAnnotation(_mediaFrameSliceCoronal,
                    new FocusPointAnnotationModel(false, false, false, lineThickness, interactorThickness, 10, 40, false));
                // Axial and coronal get identical focus-point arguments; sagittal differs only in
                // its first two flags.
                TryAddAnnotation(_mediaFrameSliceSagittal,
                    new FocusPointAnnotationModel(true, true, false, lineThickness, interactorThickness, 10, 40, false));
                // The 3D frame gets one reference rectangle per slice, all with the
                // AxialPlextorReferenceRectangle appearance, each tied to its slice by Guid and
                // Slice.
                TryAddAnnotation(_mediaFramePerspective3DModel,
                    CreateRectangleAnnotationModel(_mediaFrameSliceAxial,
                        RectangleAnnotationAppearance.AxialPlextorReferenceRectangle));
                TryAddAnnotation(_mediaFramePerspective3DModel,
                    CreateRectangleAnnotationModel(_mediaFrameSliceSagittal,
                        RectangleAnnotationAppearance.AxialPlextorReferenceRectangle));
                TryAddAnnotation(_mediaFramePerspective3DModel,
                    CreateRectangleAnnotationModel(_mediaFrameSliceCoronal,
                        RectangleAnnotationAppearance.AxialPlextorReferenceRectangle));

                // Every frame gets a padding of 5 once the annotations are in place.
                CollectMediaFrames().ForEach(mf => mf.Padding = 5);
            }
            catch (OwsBaseException)
            {
                // On an OwsBaseException all four fields are cleared before rethrowing, so
                // MediaFrames yields no partly built set; other exception types leave the fields
                // as they were.
                _mediaFramePerspective3DModel = null;
                _mediaFrameSliceAxial = null;
                _mediaFrameSliceCoronal = null;
                _mediaFrameSliceSagittal = null;
                throw;
            }

            return CollectMediaFrames();
        }

        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume,
            IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            // The existing frame is ignored, and all four frames are built fresh from the volume.
            return Create(volume);
        }

        public bool CanCreate(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer volumeContainer)
        {
            // True only when all four frames can be created; evaluation stops at the first check
            // that fails.
            return FrameFactory.CanCreatePerspective3DFrame(volumeContainer) &&
                   FrameFactory.CanCreatePlanarFrame(volumeContainer, MFTypes.PlanarSliceAxial) &&
                   FrameFactory.CanCreatePlanarFrame(volumeContainer, MFTypes.PlanarSliceCoronal) &&
                   FrameFactory.CanCreatePlanarFrame(volumeContainer, MFTypes.PlanarSliceSagittal);
        }

        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // Concatenates the cost tokens of the four frames in the same order Create builds
            // them.
            return FrameFactory.CalcMemCostCreatePerspective3DFrame(volume)
                .Concat(FrameFactory.CalcMemCostCreatePlanarFrame(volume, MFTypes.PlanarSliceAxial))
                .Concat(FrameFactory.CalcMemCostCreatePlanarFrame(volume, MFTypes.PlanarSliceCoronal))
                .Concat(FrameFactory.CalcMemCostCreatePlanarFrame(volume, MFTypes.PlanarSliceSagittal));
        }

        /// <summary>
        /// Takes over the four frames restored from a session. Their focus point lines get the
        /// configured thickness when the configuration changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null argument is treated like an empty list.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            _mediaFramePerspective3DModel = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            // Slice frames are told apart by their MFType subclass, while the 3D frame is found by
            // its interface alone.
            _mediaFrameSliceAxial = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames, type => type is MFTypePlanarSliceAxial);
            _mediaFrameSliceCoronal = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames, type => type is MFTypePlanarSliceCoronal);
            _mediaFrameSliceSagittal = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames, type => type is MFTypePlanarSliceSagittal);

            // Thickness is refreshed only when all three slices were found; the axial slice alone
            // decides whether the configured thickness changed, and the 3D frame is not needed.
            if (_mediaFrameSliceAxial != null && _mediaFrameSliceCoronal != null && _mediaFrameSliceSagittal != null
                && FocusPointLineThicknessUpdateNecessary(_mediaFrameSliceAxial))
            {
                UpdateAnnotationsOnLineThicknessChanged();
            }
        }

        private void UpdateAnnotationsOnLineThicknessChanged()
        {
            // Applies the configured thickness to the first focus point on each slice; all three
            // slice fields must be non-null here.
            UpdateFocuspointLineThicknessForAnnotations(_mediaFrameSliceAxial.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(_mediaFrameSliceCoronal.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(_mediaFrameSliceSagittal.Annotations);
        }

        private IEnumerable<IMediaFrameModel> CollectMediaFrames()
        {
            // Always four entries in fixed order with the perspective frame first; frames not yet
            // created stay as null entries.
            return new List<IMediaFrameModel>
            {
                _mediaFramePerspective3DModel,
                _mediaFrameSliceAxial,
                _mediaFrameSliceCoronal,
                _mediaFrameSliceSagittal
            };
        }
    }
}
