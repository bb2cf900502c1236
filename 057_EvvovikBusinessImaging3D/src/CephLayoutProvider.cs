/*
 * Builds and restores a four-frame cephalometric layout of a 3D volume: a perspective 3D view, an
 * axial slice, a ceph projection and one further slice. The constructor fixes the ceph and slice
 * orientations and derives Modus from the ceph one. Create asks the shared frame factory for each
 * frame and adds focus point and rectangle annotations to them, while Restore picks the same four
 * out of stored frames. Both paths fill the four frame properties that MediaFrames reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Business.Imaging3D.Contracts;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Acts both as provider and as the layout it produces, so Layout returns the instance itself
    /// and the frame properties stay empty until Create or Restore runs.
    /// </summary>
    internal sealed class CephLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<ICephLayout>, ICephLayout, IImaging3DLayout
    {
        #region Construction

        public CephLayoutProvider(
            ISidexisMediaFrameFactory frameFactory,
            ILoggerService loggerService,
            IOwsCategorizedConfiguration configuration,
            OrientedRectangle cephOrientation,
            OrientedRectangle sliceOrientation) : base(frameFactory, loggerService, configuration)
        {
            // Each orientation must be Coronal or Sagittal; anything else throws before any state
            // is set.
            ThrowsAnExceptionIfWrongOrientationRectangle(cephOrientation);
            ThrowsAnExceptionIfWrongOrientationRectangle(sliceOrientation);

            CephOrientation = cephOrientation;
            SliceOrientation = sliceOrientation;
            // Only the ceph orientation decides the mode: Coronal gives CephApPa, Sagittal gives
            // CephLateral.
            Modus = IsApPa(CephOrientation) ? Imaging3DLayoutModus.CephApPa : Imaging3DLayoutModus.CephLateral;
        }

        private static void ThrowsAnExceptionIfWrongOrientationRectangle(OrientedRectangle orientedRectangle)
        {
            if (!IsApPa(orientedRectangle) && !IsLateral(orientedRectangle))
                throw new OwsInvalidArgumentException("OrientationRectangle is not suitable for CephApPa or CephLateral!");
        }

        private static bool IsApPa(OrientedRectangle orientedRectangle)
        {
            return orientedRectangle.Equals(OrientedRectangle.Coronal);
        }

        private static bool IsLateral(OrientedRectangle orientedRectangle)
        {
            return orientedRectangle.Equals(OrientedRectangle.Sagittal);
        }

        #endregion

        #region Mandatory interface implementation

        public Imaging3DLayoutModus Modus { get; }

        public double MinWidth => SharedProperties.MinMediaFrameWidth;

        public double MinHeight => SharedProperties.MinMediaFrameHeight;

        /// <summary>
        /// Evaluated anew on every read, so it reflects the latest Create or Restore, and it lists
        /// null entries for frames not yet created or not found.
        /// </summary>
        public IEnumerable<IMediaFrameModel> MediaFrames => CollectMediaFrames();

        /// <summary>
        /// The cast maps by numeric value, so both Imaging3DLayoutModus enums must keep matching
        /// values.
        /// </summary>
        CommonImaging3D.Imaging3DLayoutModus CommonImaging3D.IImaging3DLayout.Modus => (CommonImaging3D.Imaging3DLayoutModus)Modus;

        /// <summary>
        /// OfType drops null entries as well as frames that are not projections.
        /// </summary>
        IEnumerable<IMediaFrameVolProjection> CommonImaging3D.IImaging3DLayout.MediaFrames => MediaFrames.OfType<IMediaFrameVolProjection>();
        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }
        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }
        public IMediaFrameVolSliceProjection CephVolume { get; private set; }
        public IMediaFrameVolSliceProjection SliceVolume { get; private set; }

        public ICephLayout Layout => this;

        #endregion

        #region Ceph-specific Interface implementation

        public OrientedRectangle CephOrientation { get; }
        public OrientedRectangle SliceOrientation { get; }

        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            try
            {
                Perspective3DVolume = FrameFactory.CreatePerspective3DFrame(volume);
                AxialSliceVolume = FrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);

                // For example, a CephApPa layout (ceph Coronal) gets a frontal ceph projection,
                // and the only other valid orientation, Sagittal, gets a lateral one.
                MFTypePlanarCeph cephPlanarType = CephOrientation.Equals(OrientedRectangle.Coronal) ? MFTypes.PlanarCephFrontal : MFTypes.PlanarCephLateral;
                CephVolume = FrameFactory.CreatePlanarFrame(volume, cephPlanarType);

                // The slice type follows SliceOrientation the same way: Coronal gives a coronal
                // slice and Sagittal a sagittal one.
                MFTypePlanarSlice sliceType = SliceOrientation.Equals(OrientedRectangle.Coronal) ? MFTypes.PlanarSliceCoronal : MFTypes.PlanarSliceSagittal;
                SliceVolume = FrameFactory.CreatePlanarFrame(volume, sliceType);

                var currentlyConfiguredFocusPointLineThickness = GetConfiguredFocusPointLineThickness();
                // The lower layer line is one unit thicker, so a configured thickness of 2 gives
                // 3.
                var lineThicknessInLowerLayer = currentlyConfiguredFocusPointLineThickness + 1d;

                // Focus point annotations go only on the axial frame and the extra slice frame;
                // the ceph frame gets none.
                TryAddAnnotation(AxialSliceVolume, new FocusPointAnnotationModel(false, false, false, currentlyConfiguredFocusPointLineThickness, lineThicknessInLowerLayer, 10d, 40d, false));
                TryAddAnnotation(SliceVolume, new FocusPointAnnotationModel(false, false, false, currentlyConfiguredFocusPointLineThickness, lineThicknessInLowerLayer, 10d, 40d, false));

                // The 3D frame receives one rectangle annotation for each slice frame, each built
                // from that frame.
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(AxialSliceVolume, RectangleAnnotationAppearance.Normal));
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(SliceVolume, RectangleAnnotationAppearance.Normal));
            }
            catch (OwsBaseException)
            {
                // Only OwsBaseException resets all four frames, so a failed Create leaves no
                // partly built layout behind before rethrowing; other exceptions propagate with
                // whatever frames were already assigned.
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                CephVolume = null;
                SliceVolume = null;
                throw;
            }
            return CollectMediaFrames();
        }

        /// <summary>
        /// The existing frame is ignored, and a full new set is built from the volume.
        /// </summary>
        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate)
        {
            return Create(volume);
        }

        public bool CanCreate(IVolumeContainer volumeContainer)
        {
            // Checks the general ceph and slice frame types rather than the orientation-specific
            // ones that Create picks.
            return FrameFactory.CanCreateFrame(volumeContainer, MFTypes.Perspective3D)
                   && FrameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarSliceAxial)
                   && FrameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarCeph)
                   && FrameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarSlice);
        }

        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // Joins the cost tokens of the same four frames that Create builds, in the same order.
            return FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.Perspective3D)
                .Concat(FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarSliceAxial))
                .Concat(FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarCeph))
                .Concat(FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarSlice));
        }

        /// <summary>
        /// Takes over the four frames restored from a session: the ceph projection of this
        /// layout's orientation and the slice of the orthogonal one. Their focus point lines get
        /// the configured thickness when the configuration changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null sequence is treated as an empty one.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            var isApPa = IsApPa(CephOrientation);
            var isCoronalSlice = SliceOrientation.Equals(OrientedRectangle.Coronal);

            Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            AxialSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames, type => type is MFTypePlanarSliceAxial);
            CephVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames,
                type => isApPa ? type is MFTypePlanarCephFrontal : type is MFTypePlanarCephLateral);
            SliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames,
                type => isCoronalSlice ? type is MFTypePlanarSliceCoronal : type is MFTypePlanarSliceSagittal);

            // Thickness is checked on the axial frame only, and both slice frames are updated
            // together, which is why both must have been found.
            if (AxialSliceVolume != null && SliceVolume != null && FocusPointLineThicknessUpdateNecessary(AxialSliceVolume))
            {
                UpdateAnnotationsOnLineThicknessChanged();
            }
        }

        #endregion

        #region Helper methods

        private void UpdateAnnotationsOnLineThicknessChanged()
        {
            UpdateFocuspointLineThicknessForAnnotations(AxialSliceVolume.Annotations);
            UpdateFocuspointLineThicknessForAnnotations(SliceVolume.Annotations);
        }

        /// <summary>
        /// The order is fixed: 3D, axial, ceph, slice.
        /// </summary>
        private IEnumerable<IMediaFrameModel> CollectMediaFrames() => new List<IMediaFrameModel> { Perspective3DVolume, AxialSliceVolume, CephVolume, SliceVolume };

        #endregion
    }
}
