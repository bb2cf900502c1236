/*
 * Builds media frames by first resolving a frame type through the type configuration and then
 * handing creation, capability checks and memory-cost estimates to the wrapped IMediaFrameFactory,
 * using the resolved view type converted to a volume projection type. The typed raster,
 * perspective 3D, planar and panorama methods fix the type and call the generic overloads, so they
 * share type resolution and error handling. Slice-projection frames get their Slice from the
 * resolved planar type after creation. Panorama inspectors and slice frames come from injected
 * delegates and are then bound to their model here.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    public class SidexisMediaFrameFactory : ISidexisMediaFrameFactory
    {
        #region Fields

        /// <summary>
        /// Wrapped factory that creates, copies, annotates and costs frames; this class only adds
        /// frame-type resolution around its calls.
        /// </summary>
        private readonly IMediaFrameFactory _owsFactory;
        /// <summary>
        /// Decides which frame type suits a model or summary container, and narrows a requested
        /// type to a concrete view type for that input.
        /// </summary>
        private readonly MFTypeConfiguration _mfTypeConfiguration;
        /// <summary>
        /// Both delegates return instances not yet bound to a model; CreatePanoramaInspector and
        /// CreateSidexisMediaFrameSlice set MediaRoot, and for slices the slice rectangle,
        /// afterwards.
        /// </summary>
        private readonly Func<IMediaFramePanoramaInspectorModel> _createPanInspector;
        private readonly Func<ISidexisMediaFrameSlice> _createSidexisMediaFrameSlice;

        #endregion

        #region Properties

        #endregion

        #region Cosntructor/Destructor

        public SidexisMediaFrameFactory(IMediaFrameFactory owsFactory, MFTypeConfiguration mfTypeConfiguration, Func<IMediaFramePanoramaInspectorModel> createPanInspector, Func<ISidexisMediaFrameSlice> createSidexisMediaFrameSlice)
        {
            _owsFactory = owsFactory;
            _mfTypeConfiguration = mfTypeConfiguration;
            _createPanInspector = createPanInspector;
            _createSidexisMediaFrameSlice = createSidexisMediaFrameSlice;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Works as a probe: it returns false when no type can be determined. The cost and create
        /// overloads throw OwsInvalidArgumentException on the same failure.
        /// </summary>
        public bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(mediaSummaryContainer, out var type))
                return false;

            return CanCreateFrame(mediaSummaryContainer, type);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(model, out var type))
                throw new OwsInvalidArgumentException("Cannot construct media frame for model type " + model);

            return CalcMemCostCreateFrame(model, type);
        }

        public IMediaFrameModel CreateFrame(IMediaBaseModel model)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(model, out var type))
                throw new OwsInvalidArgumentException("Cannot construct media frame for model type " + model);

            return CreateFrame(model, type);
        }

        #endregion

        /// <summary>
        /// Resolution happens in two steps: the requested type is narrowed to a view type for this
        /// container, and only that view type's projection is offered to the wrapped factory.
        /// </summary>
        public bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer, MFType type)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(mediaSummaryContainer, type, out var viewType))
                return false;

            return _owsFactory.CanCreateNewAndSetMedia(mediaSummaryContainer, viewType.ToVolumeProjectionType());
        }

        /// <summary>
        /// Same check as the container overload but for a loaded model; the typed Can methods below
        /// go through containers instead.
        /// </summary>
        public bool CanCreateFrame(IMediaBaseModel model, MFType type)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(model, type, out var viewType))
                return false;
                
            return _owsFactory.CanCreateNewAndSetMedia(model, viewType.ToVolumeProjectionType());
        }

        /// <summary>
        /// Uses the same view-type resolution as CreateFrame, so the estimated cost belongs to the
        /// projection that CreateFrame would actually build.
        /// </summary>
        public IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model, MFType type)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(model, type, out var viewType))
                throw new OwsInvalidArgumentException("Cannot construct media frame for model type " + model);

            return _owsFactory.CalcCreateNewAndSetMediaMemCost(model, viewType.ToVolumeProjectionType());
        }

        public IMediaFrameModel CreateFrame(IMediaBaseModel model, MFType type)
        {
            if (!_mfTypeConfiguration.TryDetermineMFType(model, type, out var viewType))
                throw new OwsInvalidArgumentException("Cannot construct media frame for model type " + model);

            var frame = _owsFactory.CreateNewAndSetMedia(model, viewType.ToVolumeProjectionType());

            // Slice projections come back from the wrapped factory without the orientation this
            // type implies, so it is set here. The cast requires that any view type producing a
            // slice projection is an MFTypePlanar.
            if (frame is IMediaFrameVolSliceProjection volSliceProjection)
                volSliceProjection.Slice = GetSliceOrientation((MFTypePlanar)viewType);

            return frame;
        }

        #region ISidexisMediaFactory RasterImg methods

        public IEnumerable<MemCostToken> CalcMemCostCreateRasterImageFrame(IRasterImageModel model)
        {
            return CalcMemCostCreateFrame(model, MFTypes.RasterImage);
        }

        /// <summary>
        /// The casts in the typed create methods rely on the wrapped factory returning the matching
        /// frame interface for each fixed type.
        /// </summary>
        public IMediaFrameRasterImageModel CreateRasterImageFrame(IRasterImageModel model)
        {
            return (IMediaFrameRasterImageModel)CreateFrame(model, MFTypes.RasterImage);
        }

        #endregion

        #region ISidexisMediaFactory Persp3D methods

        public bool CanCreatePerspective3DFrame(IVolumeContainer volumeContainer)
        {
            return CanCreateFrame(volumeContainer, MFTypes.Perspective3D);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreatePerspective3DFrame(IVolumeModel model)
        {
            return CalcMemCostCreateFrame(model, MFTypes.Perspective3D);
        }

        public IMediaFrameVol3DModel CreatePerspective3DFrame(IVolumeModel model)
        {
            return (IMediaFrameVol3DModel)CreateFrame(model, MFTypes.Perspective3D);
        }

        #endregion

        #region ISidexisMediaFactory Planar methods

        /// <summary>
        /// The planar type goes straight into the generic overload, so the configuration can still
        /// narrow it to a different view type.
        /// </summary>
        public bool CanCreatePlanarFrame(IVolumeContainer volumeContainer, MFTypePlanar type)
        {
            return CanCreateFrame(volumeContainer, type);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
        {
            return CalcMemCostCreateFrame(model, type);
        }

        public IMediaFrameVolSliceProjection CreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
        {
            return (IMediaFrameVolSliceProjection)CreateFrame(model, type);
        }

        #endregion

        #region ISidexisMediaFactory Panorama methods

        public bool CanCreatePanoramaFrame(IVolumeContainer volumeContainer)
        {
            return CanCreateFrame(volumeContainer, MFTypes.Panorama);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreatePanoramaFrame(IVolumeModel model)
        {
            return CalcMemCostCreateFrame(model, MFTypes.Panorama);
        }

        public IMediaFrameVolPanoramaModel CreatePanoramaFrame(IVolumeModel model)
        {
            return (IMediaFrameVolPanoramaModel)CreateFrame(model, MFTypes.Panorama);
        }

        /// <summary>
        /// Skips type resolution and the wrapped factory: the delegate supplies the inspector and
        /// only MediaRoot is set, so no default annotations are added here.
        /// </summary>
        public IMediaFramePanoramaInspectorModel CreatePanoramaInspector(IVolumeModel model)
        {
            var mediaFrame = _createPanInspector();

            mediaFrame.MediaRoot = model;

            return mediaFrame;
        }

        #endregion

        /// <summary>
        /// Copying and default annotations pass straight through to the wrapped factory.
        /// </summary>
        public IMediaFrameModel Copy(IMediaFrameModel source)
        {
            return _owsFactory.Copy(source);
        }

        public void AddDefaultAnnotations(IMediaFrameModel frame)
        {
            _owsFactory.AddDefaultAnnotations(frame);
        }

        /// <summary>
        /// Changes only between cephalometric planar types. If either the target or the frame's
        /// current type is not MFTypePlanarCeph, the method returns false and leaves the frame
        /// unchanged. If computing the rectangle throws OwsInvalidArgumentException, the exception
        /// is swallowed, planarRectangle stays null and the method returns false. On success only
        /// Slice is replaced; the frame is not recreated.
        /// </summary>
        public bool TryChangeMediaFrameType(IMediaFrameModel model, MFType targetType)
        {
            if (targetType is MFTypePlanarCeph planarCeph && model.GetMFType() is MFTypePlanarCeph)
            {
                OrientedRectangle? planarRectangle = null;

                try
                {
                    planarRectangle = GetSliceOrientation(planarCeph);
                }
                catch (OwsInvalidArgumentException)
                {
                }

                if (planarRectangle.HasValue)
                {
                    ((IMediaFrameVolSliceProjection)model).Slice = planarRectangle.Value;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Single conversion point from planar type to slice rectangle, so CreateFrame,
        /// TryChangeMediaFrameType and the slice frames agree on orientation.
        /// </summary>
        private OrientedRectangle GetSliceOrientation(MFTypePlanar type) => type.ToOrientedRectangle();

        /// <summary>
        /// Cost and capability for slice frames reuse the planar-frame paths, so both are judged as
        /// if the wrapped factory built a planar frame.
        /// </summary>
        public IEnumerable<MemCostToken> CalcMemCostCreateSidexisMediaFrameSlice(IVolumeModel model, MFTypePlanar type)
        {
            return CalcMemCostCreatePlanarFrame(model, type);
        }

        public bool CanCreateSidexisMediaFrameSlice(IVolumeContainer volumeContainer, MFTypePlanar type)
        {
            return CanCreatePlanarFrame(volumeContainer, type);
        }

        public ISidexisMediaFrameSlice CreateSidexisMediaFrameSlice(IVolumeModel model, MFTypePlanar type)
        {
            // Default annotations are added before the type check, so when resolution fails the
            // exception is thrown after the fresh frame was already annotated.
            var frame = _createSidexisMediaFrameSlice();

            AddDefaultAnnotations(frame);

            if (!_mfTypeConfiguration.TryDetermineMFType(model, type, out var viewType))
                throw new OwsInvalidArgumentException("Cannot construct media frame for model type " + model);

            // A null result from the delegate is returned as null, with no slice or root set.
            if (frame != null)
            {
                var slice = GetSliceOrientation((MFTypePlanar)viewType);
                var sliceProjection = (IMediaFrameVolSliceProjection)frame;

                // EffectiveSlice and Slice start out equal, both taken from the resolved view type
                // rather than the requested one.
                sliceProjection.EffectiveSlice = slice;
                sliceProjection.Slice = slice;

                frame.MediaRoot = model;
            }

            return frame;
        }

        #endregion
    }
}
