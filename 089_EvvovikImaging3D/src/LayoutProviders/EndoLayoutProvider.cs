/*
 * Builds and holds the four frames of an endo view of a volume: one perspective 3D frame plus
 * axial, coronal and sagittal slice frames, all made through the inherited frame factory. Create
 * sets the frame properties and then links them with annotations. If an OwsBaseException is
 * thrown, Create clears all five frame properties before rethrowing. Restore instead picks the
 * frames out of a stored list and may refresh their focus lines. CanCreate and CalcCreateMemCost
 * ask the factory about the same four frame kinds. The provider returns itself as its layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

using RestoredFrames = Evvovik.Business.Imaging3D.RestoredFrames;

namespace Evvovik.Imaging3D.LayoutProviders
{
    /// <summary>
    /// The class is both the provider and the layout it provides, so the frame properties set by
    /// Create or Restore are the state that callers read through Layout and MediaFrames.
    /// </summary>
    internal sealed class EndoLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IEndoLayout>, IEndoLayout, IImaging3DLayout
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EndoLayoutProvider"/> class.
        /// </summary>
        public EndoLayoutProvider(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, IOwsCategorizedConfiguration configuration)
            : base(frameFactory, loggerService, configuration)
        {
        }

        #endregion

        #region IImaging3DLayoutProvider Members

        /// <inheritdoc />
        public Imaging3DLayoutModus Modus
        {
            get { return Imaging3DLayoutModus.Endo; }
        }

        /// <inheritdoc />
        public IEnumerable<IMediaFrameVolProjection> MediaFrames
        {
            // Builds a new list on each read, so it always reflects the current properties; before
            // Create or Restore runs it holds four null entries.
            get { return CollectMediaFrames(); }
        }

        /// <inheritdoc />
        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }

        /// <inheritdoc />
        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }

        /// <inheritdoc />
        public ISidexisMediaFrameSlice SidexisAxialSliceVolume { get; private set; }

        /// <inheritdoc />
        public ISidexisMediaFrameSlice CoronalSliceVolume { get; private set; }

        /// <inheritdoc />
        public ISidexisMediaFrameSlice SagittalSliceVolume { get; private set; }

        /// <inheritdoc />
        public IEndoLayout Layout
        {
            // Returning this instance means later Create or Restore calls show through a layout
            // reference obtained earlier.
            get { return this; }
        }

        /// <inheritdoc />
        public IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume)
        {
            try
            {
                // Create frames
                Perspective3DVolume = FrameFactory.CreatePerspective3DFrame(volume);
                SidexisAxialSliceVolume = FrameFactory.CreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceAxial);
                // Both axial properties point at the same object: one typed as a Sidexis slice,
                // one as a plain slice projection.
                AxialSliceVolume = SidexisAxialSliceVolume;
                CoronalSliceVolume = FrameFactory.CreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceCoronal);
                SagittalSliceVolume = FrameFactory.CreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceSagittal);

                // Annotations are added only after all four frames are assigned, because each 3D
                // annotation is built from a slice frame's Guid and Slice.
                AddAnnotationsAndSynchronization();
            }
            catch (OwsBaseException)
            {
                // Clearing every property keeps a half-built set of frames from being seen through
                // the layout after the rethrow.
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                SidexisAxialSliceVolume = null;
                CoronalSliceVolume = null;
                SagittalSliceVolume = null;
                throw;
            }

            // The frames come back in a fixed order: 3D, axial, coronal, sagittal.
            return CollectMediaFrames();
        }

        /// <inheritdoc />
        public IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            // Endo view: ignore instantiation from forwarded mf
            return Create(volume);
        }


        /// <inheritdoc />
        public bool CanCreate(IVolumeContainer volumeContainer)
        {
            // The && chain stops at the first frame kind the factory cannot create, so the layout
            // is creatable only if all four kinds are.
            return FrameFactory.CanCreatePerspective3DFrame(volumeContainer)
                && FrameFactory.CanCreateSidexisMediaFrameSlice(volumeContainer, MFTypes.PlanarSliceAxial)
                && FrameFactory.CanCreateSidexisMediaFrameSlice(volumeContainer, MFTypes.PlanarSliceCoronal)
                && FrameFactory.CanCreateSidexisMediaFrameSlice(volumeContainer, MFTypes.PlanarSliceSagittal);
        }


        /// <inheritdoc />
        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // The factory methods run now, but Concat enumerates their token sequences only when
            // the result is read; the order matches the order in which Create builds the frames.
            return FrameFactory.CalcMemCostCreatePerspective3DFrame(volume)
                .Concat(FrameFactory.CalcMemCostCreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceAxial))
                .Concat(FrameFactory.CalcMemCostCreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceCoronal))
                .Concat(FrameFactory.CalcMemCostCreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceSagittal));
        }

        #endregion

        #region Private Methods 

        /// <summary>
        /// Takes over the four frames restored from a session. Their focus point lines get the
        /// configured thickness when the configuration changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null argument becomes an empty list, so Find is never handed null.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            // The three slices share one interface, so the MF type predicate tells them apart; the
            // 3D frame is found by its interface type alone.
            SidexisAxialSliceVolume = RestoredFrames.Find<ISidexisMediaFrameSlice>(frames, type => type is MFTypePlanarSliceAxial);
            AxialSliceVolume = SidexisAxialSliceVolume;
            CoronalSliceVolume = RestoredFrames.Find<ISidexisMediaFrameSlice>(frames, type => type is MFTypePlanarSliceCoronal);
            SagittalSliceVolume = RestoredFrames.Find<ISidexisMediaFrameSlice>(frames, type => type is MFTypePlanarSliceSagittal);

            // The update runs only when all three slices were found, since it reads each one's
            // Annotations. Only the axial frame is checked for whether the thickness changed, and
            // its answer stands for all three.
            if (AxialSliceVolume != null && CoronalSliceVolume != null && SagittalSliceVolume != null
                && FocusPointLineThicknessUpdateNecessary(AxialSliceVolume))
            {
                UpdateAnnotationsOnLineThicknessChanged();
            }
        }

        /// <summary>
        /// Update FocusLine Thickness for annotations
        /// </summary>
        private void UpdateAnnotationsOnLineThicknessChanged()
        {
            // Update focuspoint lines for the endo annotations
            UpdateFocuspointLineThicknessForAnnotations(AxialSliceVolume.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(CoronalSliceVolume.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(SagittalSliceVolume.Annotations);
        }

        /// <summary>
        /// The model is tied to its slice through the slice's Guid and Slice, so the slice frame
        /// must already exist when this is called.
        /// </summary>
        private RectangleAndAxisAnnotationModel CreateRectangleAndAxisAnnotationModel(
            IMediaFrameVolSliceProjection mediaFrameSlice,
            RectangleAnnotationAppearance rectAppearance,
            Color axisColor,
            Color rectangleColor,
            Color rectangleHighlightedColor)
        {
            var result = new RectangleAndAxisAnnotationModel(mediaFrameSlice.Guid, mediaFrameSlice.Slice, rectAppearance, axisColor, rectangleColor, rectangleHighlightedColor)
                {
                    // Solid annotations for endo view
                    Style = System.Windows.Media.DashStyles.Solid,
                    Thickness = 1,
                    AxisThickness = 3
                };

            return result;
        }

        /// <summary>
        /// Needs all four frames set; Create calls it only after every factory call has returned.
        /// </summary>
        private void AddAnnotationsAndSynchronization()
        {
            // Annotations
            var rectangleColor = Color.FromRgb(80, 80, 80);
            var rectangleHighlightedColor = Color.FromRgb(150, 150, 150);

            // Axis and focus colors
            var axisAndFocusColor2 = Color.FromRgb(190, 137, 20);
            // Each plane owns one color: axial uses color 3, coronal color 2 and sagittal color 1.
            // A slice's focus point is drawn in the colors of the other two planes; for example,
            // the coronal focus uses 1 and 3, the sagittal and axial colors.
            var axisAndFocusColor1 = Color.FromRgb(99, 152, 51);
            var axisAndFocusColor3 = Color.FromRgb(91, 137, 200);

            // FocusLine
            var focusPointLineThickness = GetConfiguredFocusPointLineThickness();
            // Hovered lines are one unit thicker, so a configured thickness of 2 is drawn at 3 on
            // hover.
            var focusPointLineThicknessHover = focusPointLineThickness + 1;

            TryAddAnnotation(AxialSliceVolume, new FocusPointAnnotationModel(true, true, false, true, axisAndFocusColor1, axisAndFocusColor2, focusPointLineThickness, focusPointLineThicknessHover));
            TryAddAnnotation(CoronalSliceVolume, new FocusPointAnnotationModel(true, true, false, true, axisAndFocusColor1, axisAndFocusColor3, focusPointLineThickness, focusPointLineThicknessHover));
            TryAddAnnotation(SagittalSliceVolume, new FocusPointAnnotationModel(true, true, false, true, axisAndFocusColor2, axisAndFocusColor3, focusPointLineThickness, focusPointLineThicknessHover));

            // Axial annotations
            var rectAndAxis1 = CreateRectangleAndAxisAnnotationModel(AxialSliceVolume, RectangleAnnotationAppearance.FourTriangles, axisAndFocusColor3, rectangleColor, rectangleHighlightedColor);
            // All three rectangle-and-axis annotations go on the 3D frame, and each axis is drawn
            // in the color of the plane it stands for.
            TryAddAnnotation(Perspective3DVolume, rectAndAxis1);

            // Coronal annotations
            var rectAndAxis2 = CreateRectangleAndAxisAnnotationModel(CoronalSliceVolume, RectangleAnnotationAppearance.FourTriangles, axisAndFocusColor2, rectangleColor, rectangleHighlightedColor);
            TryAddAnnotation(Perspective3DVolume, rectAndAxis2);

            // Sagital annotations
            var rectAndAxis3 = CreateRectangleAndAxisAnnotationModel(SagittalSliceVolume, RectangleAnnotationAppearance.FourTriangles, axisAndFocusColor1, rectangleColor, rectangleHighlightedColor);
            TryAddAnnotation(Perspective3DVolume, rectAndAxis3);

            // Set padding for Endo mediaframes
            CollectMediaFrames().ForEach(mf => mf.Padding = 5);
        }

        private IEnumerable<IMediaFrameVolProjection> CollectMediaFrames()
        {
            // A fresh list on each call, so changing it leaves the properties untouched.
            return new List<IMediaFrameVolProjection>
                       {
                           Perspective3DVolume,
                           SidexisAxialSliceVolume,
                           CoronalSliceVolume,
                           SagittalSliceVolume
                       };
        }

        #endregion

    }
}
