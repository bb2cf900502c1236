/*
 * Supplies the Endo 3D layout: one perspective 3D frame plus axial, coronal and sagittal slice
 * frames, all made from one volume by the frame factory. Create builds the four frames and then
 * links them with focus point annotations on each slice and outline rectangles on the 3D frame.
 * Restore instead picks the four frames out of a restored list and only refreshes focus point line
 * thickness. The frame properties are shared state read by CollectMediaFrames, MediaFrames and the
 * annotation helpers, so annotations may only be added once all four are assigned. CanCreate and
 * CalcCreateMemCost check and cost the same four frame kinds that Create builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Business.Imaging3D.Contracts;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Acts both as the provider and as the IEndoLayout it hands out, so Layout returns this
    /// instance and the frame properties double as the layout's state.
    /// </summary>
    internal sealed class EndoLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IEndoLayout>, IEndoLayout
    {
        #region Construction

        public EndoLayoutProvider(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, IOwsCategorizedConfiguration configuration)
            : base(frameFactory, loggerService, configuration)
        {
        }

        #endregion

        #region IImaging3DLayoutProvider members

        public Imaging3DLayoutModus Modus
        {
            get { return Imaging3DLayoutModus.Endo; }
        }

        public double MinWidth
        {
            get { return SharedProperties.MinMediaFrameWidth; }
        }

        public double MinHeight
        {
            get { return SharedProperties.MinMediaFrameHeight; }
        }

        public IEnumerable<IMediaFrameModel> MediaFrames
        {
            // Builds a new list on each read, so it always reflects the current frame properties,
            // with null entries for frames not yet set.
            get { return CollectMediaFrames(); }
        }

        /// <summary>
        /// The cast goes by underlying value, so the two Imaging3DLayoutModus enums must keep
        /// matching numeric values.
        /// </summary>
        CommonImaging3D.Imaging3DLayoutModus CommonImaging3D.IImaging3DLayout.Modus => (CommonImaging3D.Imaging3DLayoutModus)Modus;

        /// <summary>
        /// OfType keeps only frames implementing IMediaFrameVolProjection and also drops null
        /// entries.
        /// </summary>
        IEnumerable<IMediaFrameVolProjection> CommonImaging3D.IImaging3DLayout.MediaFrames => MediaFrames.OfType<IMediaFrameVolProjection>();

        #endregion

        #region IEndoLayout members

        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }

        /// <summary>
        /// Create, its catch block and Restore always assign this together with
        /// SidexisAxialSliceVolume to the same frame, exposing it under the narrower projection
        /// interface.
        /// </summary>
        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }

        public ISidexisMediaFrameSlice SidexisAxialSliceVolume { get; private set; }

        public ISidexisMediaFrameSlice CoronalSliceVolume { get; private set; }

        public ISidexisMediaFrameSlice SagittalSliceVolume { get; private set; }

        public IEndoLayout Layout
        {
            get { return this; }
        }

        /// <summary>
        /// Frames are created in the order 3D, axial, coronal, sagittal, and the annotations that
        /// refer across them are added afterwards.
        /// </summary>
        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            try
            {
                Perspective3DVolume = FrameFactory.CreatePerspective3DFrame(volume);

                SidexisAxialSliceVolume = FrameFactory.CreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceAxial);
                AxialSliceVolume = SidexisAxialSliceVolume;

                CoronalSliceVolume = FrameFactory.CreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceCoronal);

                SagittalSliceVolume = FrameFactory.CreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceSagittal);

                // Must follow all four assignments because the annotation step reads every frame
                // property.
                AddAnnotationsAndSynchronization();
            }
            catch (OwsBaseException)
            {
                // On an OwsBaseException every frame property is reset to null before rethrowing,
                // so MediaFrames shows no partly built layout; other exception types leave the
                // frames assigned so far in place.
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                SidexisAxialSliceVolume = null;
                CoronalSliceVolume = null;
                SagittalSliceVolume = null;
                throw;
            }
            return CollectMediaFrames();
        }

        /// <summary>
        /// The existing frame is ignored and a full new set is created from the volume.
        /// </summary>
        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            return Create(volume);
        }

        /// <summary>
        /// True only when the factory can create all four frame kinds; evaluation stops at the
        /// first kind that cannot be created.
        /// </summary>
        public bool CanCreate(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer volumeContainer)
        {
            return FrameFactory.CanCreatePerspective3DFrame(volumeContainer)
                && FrameFactory.CanCreateSidexisMediaFrameSlice(volumeContainer, MFTypes.PlanarSliceAxial)
                && FrameFactory.CanCreateSidexisMediaFrameSlice(volumeContainer, MFTypes.PlanarSliceCoronal)
                && FrameFactory.CanCreateSidexisMediaFrameSlice(volumeContainer, MFTypes.PlanarSliceSagittal);
        }

        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // The cost tokens follow the order in which Create builds the frames.
            return FrameFactory.CalcMemCostCreatePerspective3DFrame(volume)
                .Concat(FrameFactory.CalcMemCostCreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceAxial))
                .Concat(FrameFactory.CalcMemCostCreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceCoronal))
                .Concat(FrameFactory.CalcMemCostCreateSidexisMediaFrameSlice(volume, MFTypes.PlanarSliceSagittal));
        }

        /// <summary>
        /// Takes over the four frames restored from a session. Their focus point lines get the
        /// configured thickness when the configuration changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null input becomes an empty list so Find always gets a list to search.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            // The three slices share ISidexisMediaFrameSlice, so they are told apart by the class
            // of their MF type.
            SidexisAxialSliceVolume = RestoredFrames.Find<ISidexisMediaFrameSlice>(frames, type => type is MFTypePlanarSliceAxial);
            AxialSliceVolume = SidexisAxialSliceVolume;
            CoronalSliceVolume = RestoredFrames.Find<ISidexisMediaFrameSlice>(frames, type => type is MFTypePlanarSliceCoronal);
            SagittalSliceVolume = RestoredFrames.Find<ISidexisMediaFrameSlice>(frames, type => type is MFTypePlanarSliceSagittal);

            // The update reads each slice's annotations, so it runs only when all three slices
            // were found; the axial frame alone decides whether an update is due.
            if (AxialSliceVolume != null && CoronalSliceVolume != null && SagittalSliceVolume != null
                && FocusPointLineThicknessUpdateNecessary(AxialSliceVolume))
            {
                UpdateAnnotationsOnLineThicknessChanged();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only the focus point annotations of the three slices are changed; the rectangle
        /// annotations on the 3D frame keep their thickness.
        /// </summary>
        private void UpdateAnnotationsOnLineThicknessChanged()
        {
            UpdateFocuspointLineThicknessForAnnotations(AxialSliceVolume.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(CoronalSliceVolume.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(SagittalSliceVolume.Annotations);
        }

        private RectangleAndAxisAnnotationModel CreateRectangleAndAxisAnnotationModel(IMediaFrameVolSliceProjection mediaFrameSlice, RectangleAnnotationAppearance rectAppearance, Color axisColor, Color rectangleColor, Color rectangleHighlightedColor)
        {
            // The annotation is placed on the 3D frame but keyed to the slice frame's Guid and
            // Slice.
            var model = new RectangleAndAxisAnnotationModel(
                mediaFrameSlice.Guid,
                mediaFrameSlice.Slice,
                rectAppearance,
                axisColor,
                rectangleColor,
                rectangleHighlightedColor)
            {
                Style = DashStyles.Solid,
                Thickness = 1.0f,
                AxisThickness = 3.0f
            };

            return model;
        }

        private void AddAnnotationsAndSynchronization()
        {
            Color rectangleColor = Color.FromRgb(80, 80, 80);
            Color rectangleHighlightedColor = Color.FromRgb(150, 150, 150);
            Color frameBorderColorAxial = Color.FromRgb(190, 137, 20);
            Color frameBorderColorCoronal = Color.FromRgb(99, 152, 51);
            Color frameBorderColorSagittal = Color.FromRgb(91, 137, 200);
            double lineThickness = GetConfiguredFocusPointLineThickness();
            // Selection lines are one unit thicker than normal lines, so a configured thickness of
            // 2.0 gives 3.0.
            double selectionThickness = lineThickness + 1.0;

            // Each slice's focus point annotation takes two of the plane colors: axial uses
            // coronal and axial, coronal uses coronal and sagittal, sagittal uses axial and
            // sagittal.
            TryAddAnnotation(
                AxialSliceVolume,
                new FocusPointAnnotationModel(true, true, false, true, frameBorderColorCoronal, frameBorderColorAxial, lineThickness, selectionThickness));
            TryAddAnnotation(
                CoronalSliceVolume,
                new FocusPointAnnotationModel(true, true, false, true, frameBorderColorCoronal, frameBorderColorSagittal, lineThickness, selectionThickness));
            TryAddAnnotation(
                SagittalSliceVolume,
                new FocusPointAnnotationModel(true, true, false, true, frameBorderColorAxial, frameBorderColorSagittal, lineThickness, selectionThickness));


            // One outline rectangle per slice is added to the 3D frame; its axis color is another
            // plane's color: sagittal for axial, axial for coronal, coronal for sagittal.
            TryAddAnnotation(Perspective3DVolume, CreateRectangleAndAxisAnnotationModel(AxialSliceVolume, RectangleAnnotationAppearance.Outline, frameBorderColorSagittal, rectangleColor, rectangleHighlightedColor));
            TryAddAnnotation(Perspective3DVolume, CreateRectangleAndAxisAnnotationModel(CoronalSliceVolume, RectangleAnnotationAppearance.Outline, frameBorderColorAxial, rectangleColor, rectangleHighlightedColor));
            TryAddAnnotation(Perspective3DVolume, CreateRectangleAndAxisAnnotationModel(SagittalSliceVolume, RectangleAnnotationAppearance.Outline, frameBorderColorCoronal, rectangleColor, rectangleHighlightedColor));

            // Runs last so the padding of 5 reaches all four collected frames.
            VelnoLin.Tools.Extensions.EnumerableExtensions.ForEach(CollectMediaFrames(), (IMediaFrameModel mf) => mf.Padding = 5);
        }

        private IEnumerable<IMediaFrameModel> CollectMediaFrames()
        {
            // Always four entries in the fixed order 3D, axial, coronal, sagittal; unset frames
            // appear as null.
            return new List<IMediaFrameModel>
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
