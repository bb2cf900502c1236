/*
 * Builds and holds the four frames of a ceph layout: a perspective 3D frame, an axial slice, a
 * ceph projection and a further slice. The ceph and slice orientations are fixed at construction
 * and must each be coronal or sagittal. Create asks the frame factory for each frame, choosing
 * frontal or lateral ceph and coronal or sagittal slice types from those orientations, then adds
 * focus point annotations to the two slices and, for each slice, a rectangle annotation to the 3D
 * frame. Restore instead picks the same four frames out of a stored list and may refresh their
 * focus point line thickness. CanCreate and CalcCreateMemCost check and cost the frame types
 * before creation, and MediaFrames returns the four current frames in a fixed order.
 */
using RestoredFrames = Evvovik.Business.Imaging3D.RestoredFrames;

namespace Evvovik.Imaging3D.LayoutProviders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.MediaManagement.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions.Media;
    using VelnoLin.Tools.Extensions.Memory;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

    /// <summary>
    /// Concrete layout provider for a ceph layout
    /// </summary>
    internal sealed class CephLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<ICephLayout>, ICephLayout
    {
        /// <summary>
        /// Derived once in the constructor from the ceph orientation: coronal gives ApPa and
        /// sagittal, the only other accepted value, gives Lateral.
        /// </summary>
        private readonly Imaging3DLayoutModus modus;

        /// <summary>
        /// The four frame fields stay null until Create or Restore sets them, and a Create that
        /// fails with an OwsBaseException resets all of them to null.
        /// </summary>
        private IMediaFrameVol3DModel perspective3DVolume;
        private IMediaFrameVolSliceProjection axialSliceVolume;
        private IMediaFrameVolSliceProjection cephVolume;
        private IMediaFrameVolSliceProjection sliceVolume;

        /// <summary>
        /// Both orientations are checked in the constructor, so later type choices only need to
        /// test for coronal and can treat anything else as sagittal.
        /// </summary>
        private readonly OrientedRectangle cephOrientation;
        private readonly OrientedRectangle sliceOrientation;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="frameFactory">The frame factory to use.</param>
        /// <param name="loggerService">Logger service that is used for logging purposes.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="cephOrientation">The ceph orientation.</param>
        /// <param name="sliceOrientation">The slice orientation.</param>
        public CephLayoutProvider(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, IOwsCategorizedConfiguration configuration, OrientedRectangle cephOrientation, OrientedRectangle sliceOrientation)
            : base(frameFactory, loggerService, configuration)
        {
            // Validation runs before any field is assigned, so an unsuitable rectangle throws
            // OwsInvalidArgumentException and no instance is produced.
            ThrowsAnExceptionIfWrongOrientationRectangle(cephOrientation);
            ThrowsAnExceptionIfWrongOrientationRectangle(sliceOrientation);

            this.cephOrientation = cephOrientation;
            this.sliceOrientation = sliceOrientation;
            this.modus = IsApPa(this.CephOrientation) ? Imaging3DLayoutModus.ApPa : Imaging3DLayoutModus.Lateral;
        }

        /// <summary>
        /// Gets the current modus of this layout provider.
        /// </summary>
        public Imaging3DLayoutModus Modus => this.modus;

        /// <inheritdoc />
        public IEnumerable<IMediaFrameVolProjection> MediaFrames => this.CollectMediaFrames();

        /// <summary>
        /// Gets the perspective 3D volume.
        /// </summary>
        public IMediaFrameVol3DModel Perspective3DVolume
        {
            get => this.perspective3DVolume;
            private set
            {
                if (this.perspective3DVolume == value) return;
                this.perspective3DVolume = value;
            }
        }

        /// <summary>
        /// Gets the axial slice volume.
        /// </summary>
        public IMediaFrameVolSliceProjection AxialSliceVolume
        {
            get => this.axialSliceVolume;
            private set
            {
                if (this.axialSliceVolume == value) return;
                this.axialSliceVolume = value;
            }
        }

        /// <summary>
        /// Gets the ceph volume.
        /// </summary>
        public IMediaFrameVolSliceProjection CephVolume
        {
            get => this.cephVolume;
            private set
            {
                if (this.cephVolume == value) return;
                this.cephVolume = value;
            }
        }

        /// <summary>
        /// Gets the slice volume.
        /// </summary>
        public IMediaFrameVolSliceProjection SliceVolume
        {
            get => this.sliceVolume;
            private set
            {
                if (this.sliceVolume == value) return;
                this.sliceVolume = value;
            }
        }

        /// <summary>
        /// To support untyped access.
        /// </summary>
        public ICephLayout Layout => this;

        /// <inheritdoc />
        public OrientedRectangle CephOrientation => this.cephOrientation;

        /// <inheritdoc />
        public OrientedRectangle SliceOrientation => this.sliceOrientation;

        /// <inheritdoc />
        public IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume)
        {
            try
            {
                // Frames are created in the order 3D, axial, ceph, slice. The axial type is always
                // PlanarSliceAxial, while the ceph and slice types depend on the orientations.
                this.Perspective3DVolume = this.FrameFactory.CreatePerspective3DFrame(volume);
                this.AxialSliceVolume = this.FrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
                // For example, a coronal ceph orientation yields PlanarCephFrontal and a sagittal
                // one PlanarCephLateral. The slice type two lines below follows the same rule with
                // PlanarSliceCoronal and PlanarSliceSagittal.
                var planarCephMediaFrameType = !this.CephOrientation.Equals(OrientedRectangle.Coronal) ? MFTypes.PlanarCephLateral : MFTypes.PlanarCephFrontal;
                this.CephVolume = this.FrameFactory.CreatePlanarFrame(volume, planarCephMediaFrameType);
                var planarSliceMediaFrameType = !this.SliceOrientation.Equals(OrientedRectangle.Coronal) ? MFTypes.PlanarSliceSagittal : MFTypes.PlanarSliceCoronal;
                this.SliceVolume = this.FrameFactory.CreatePlanarFrame(volume, planarSliceMediaFrameType);

                // The configured thickness is read once and shared by both focus point
                // annotations, which receive it plus a second value one higher; a configured 2
                // passes 2 and 3.
                var configuredFocusPointLineThickness = this.GetConfiguredFocusPointLineThickness();

                this.TryAddAnnotation(this.AxialSliceVolume, new FocusPointAnnotationModel(false, false, false, configuredFocusPointLineThickness, configuredFocusPointLineThickness + 1, 10d, 40d));
                this.TryAddAnnotation(this.SliceVolume, new FocusPointAnnotationModel(false, false, false, configuredFocusPointLineThickness, configuredFocusPointLineThickness + 1, 10d, 40d));
                // Each rectangle annotation is built from its slice frame, so these two calls must
                // follow the creation of AxialSliceVolume and SliceVolume.
                this.TryAddAnnotation(this.Perspective3DVolume, this.CreateRectangleAnnotationModel(this.AxialSliceVolume, RectangleAnnotationAppearance.WholeXorCut));
                this.TryAddAnnotation(this.Perspective3DVolume, this.CreateRectangleAnnotationModel(this.SliceVolume, RectangleAnnotationAppearance.WholeXorCut));
            }
            catch (OwsBaseException)
            {
                // Clearing all four frames before rethrowing leaves MediaFrames returning nulls
                // rather than a partly built set. Exceptions of other types bypass this catch, so
                // frames already assigned stay in place.
                this.Perspective3DVolume = null;
                this.AxialSliceVolume = null;
                this.CephVolume = null;
                this.SliceVolume = null;
                throw;
            }

            // Returns a new list of the four frames just created.
            return this.CollectMediaFrames();
        }

        /// <summary>
        /// Creates from existing media frame
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <param name="existingMediaFrameToIntegrate">The existing media frame to integrate.</param>
        /// <returns>The created media frame(s)</returns>
        public IEnumerable<IMediaFrameVolProjection> Create(IVolumeModel volume, IMediaFrameVolProjection existingMediaFrameToIntegrate)
            => this.Create(volume);

        /// <inheritdoc />
        public bool CanCreate(IVolumeContainer volumeContainer)
        {
            // Checks the generic PlanarCeph and PlanarSlice types rather than the
            // orientation-specific types that Create uses. All four checks must pass; the first
            // failing one short-circuits the rest and the method returns false.
            if (this.FrameFactory.CanCreateFrame(volumeContainer, MFTypes.Perspective3D) &&
                this.FrameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarSliceAxial) &&
                this.FrameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarCeph) &&
                this.FrameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarSlice))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
            => this.FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.Perspective3D).Concat(
                this.FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarSliceAxial).Concat(
                    this.FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarCeph).Concat(
                        this.FrameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarSlice))));

        /// <summary>
        /// Only Coronal and Sagittal pass; any other rectangle throws.
        /// </summary>
        private static void ThrowsAnExceptionIfWrongOrientationRectangle(OrientedRectangle orientedRectangle)
        {
            if (!IsApPa(orientedRectangle) && !IsLateral(orientedRectangle)) throw new OwsInvalidArgumentException("OrientationRectangle is not suitable for CephApPa or CephLateral!");
        }

        private static bool IsApPa(OrientedRectangle orientedRectangle)
        {
            return orientedRectangle.Equals(OrientedRectangle.Coronal);
        }

        private static bool IsLateral(OrientedRectangle orientedRectangle)
        {
            return orientedRectangle.Equals(OrientedRectangle.Sagittal);
        }

        /// <summary>
        /// Takes over the four frames restored from a session: the ceph projection of this
        /// layout's orientation and the slice of the orthogonal one. Their focus point lines get
        /// the configured thickness when the configuration changed since they were stored.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A null argument is treated as an empty list, so each lookup below then searches
            // nothing. ToList also enumerates the input only once for all four lookups.
            var frames = mediaFrameModels?.ToList() ?? new List<IMediaFrameModel>();
            var isApPa = IsApPa(this.CephOrientation);
            var isCoronalSlice = this.SliceOrientation.Equals(OrientedRectangle.Coronal);

            // The 3D frame is matched by model type alone. The other three frames are matched by a
            // predicate on the value passed to it, mirroring the choices Create makes; for
            // example, a sagittal ceph orientation selects MFTypePlanarCephLateral.
            this.Perspective3DVolume = RestoredFrames.Find<IMediaFrameVol3DModel>(frames);
            this.AxialSliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames, type => type is MFTypePlanarSliceAxial);
            this.CephVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames,
                type => isApPa ? type is MFTypePlanarCephFrontal : type is MFTypePlanarCephLateral);
            this.SliceVolume = RestoredFrames.Find<IMediaFrameVolSliceProjection>(frames,
                type => isCoronalSlice ? type is MFTypePlanarSliceCoronal : type is MFTypePlanarSliceSagittal);

            // The null checks come first, so FocusPointLineThicknessUpdateNecessary never receives
            // a null frame. Whether an update is needed is judged from the axial frame alone, but
            // both slice frames must be present because the update reads both annotation lists.
            if (this.AxialSliceVolume != null && this.SliceVolume != null && this.FocusPointLineThicknessUpdateNecessary(this.AxialSliceVolume))
            {
                this.UpdateAnnotationsOnLineThicknessChanged();
            }
        }

        /// <summary>
        /// Dereferences both slice frames without checking them, so it relies on the caller having
        /// made sure that both are set, as Restore does.
        /// </summary>
        private void UpdateAnnotationsOnLineThicknessChanged()
        {
            // Both slice frames are updated, matching the two frames that Create gives focus point
            // annotations.
            this.UpdateFocuspointLineThicknessForAnnotations(this.AxialSliceVolume.Annotations);
            this.UpdateFocuspointLineThicknessForAnnotations(this.SliceVolume.Annotations);
        }

        private IEnumerable<IMediaFrameVolProjection> CollectMediaFrames()
        {
            // The order is fixed as 3D, axial, ceph, slice, and entries are null for frames that
            // are not set. A new list is built on each call, so changing it does not affect the
            // provider's fields.
            return new List<IMediaFrameVolProjection>
            {
                this.Perspective3DVolume,
                this.AxialSliceVolume,
                this.CephVolume,
                this.SliceVolume
            };
        }
    }
}
