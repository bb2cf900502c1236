/*
 * Loads volume, raster image and extension media through the media manager and wraps each in the
 * API's result objects. LoadVolume and LoadExtensionModel surround the load with three subclass
 * hooks: OnBeforeLoading runs before any data is read, OnLoadFailed runs when the load throws and
 * the exception is rethrown, and OnLoaded receives the model and the finished result.
 * LoadRasterImage calls none of the hooks. Each hook gets the same model instance within one load,
 * so a subclass can keep per-load state on it.
 */
using System;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Api.Planning.V4.Internal.Other;
using Evvovik.Api.Planning.V4.MediaModelTypes;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Factory which loads the actual image data object trees
    /// </summary>
    internal abstract class MediaFactoryBase
    {
        private readonly VolumeHeaderDataCache _volumeHeaderDataCache;
        private readonly IMediaManager _mediaManager;
        private readonly IQueryService _queryService;
        private readonly IHideMediaWorkflow _hideMediaWorkflow;
        private readonly ILogger _logger;

        protected abstract void OnBeforeLoading(IMediaBaseModel mbm);
        protected abstract void OnLoadFailed(IMediaBaseModel mbm);
        protected abstract void OnLoaded(IMediaBaseModel mbm, UnlockableMedia unlockableMedia);

        protected MediaFactoryBase(
            VolumeHeaderDataCache volumeHeaderDataCache,
            IMediaManager mediaManager,
            IQueryService queryService,
            IHideMediaWorkflow hideMediaWorkflow,
            ILoggerService loggerService)
        {
            _volumeHeaderDataCache = volumeHeaderDataCache;
            _mediaManager = mediaManager;
            _queryService = queryService;
            _hideMediaWorkflow = hideMediaWorkflow;

            // GetType() gives the concrete subclass, so log entries carry the subclass name rather
            // than this base class.
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Loads a volume and all its children
        /// </summary>
        public VolumeMediaData LoadVolume(Guid volumeGuid)
        {
            var volumeMediaInfo = _queryService.TryGetVolume(volumeGuid);

            // The existence check runs before any model is fetched or hook is called, so an
            // unknown guid ends here without calling any hook.
            if (volumeMediaInfo == null)
            {
                throw new Exception($"There is no volume present with guid {volumeGuid}.");
            }

            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(volumeGuid);

            // Called outside the try block, so if this hook throws, OnLoadFailed is not called for
            // this model.
            OnBeforeLoading(volumeModel);

            try
            {
                // If LoadTree throws, the assignment does not happen and OnLoadFailed receives the
                // model from GetMediaModel.
                volumeModel = (IVolumeModel)_mediaManager.LoadTree(volumeModel);
            }
            catch (Exception)
            {
                OnLoadFailed(volumeModel);
                _logger.ErrorFormat("There is no volume present with guid {0}.", volumeGuid);
                throw;
            }

            // The cache returns null when no header exists for the volume, and that null is passed
            // into VolumeMediaData unchanged.
            var volumeHeader = _volumeHeaderDataCache.Get(volumeGuid);

            var volumeMediaData = new VolumeMediaData(volumeModel, volumeMediaInfo, volumeHeader);

            OnLoaded(volumeModel, volumeMediaData);

            return volumeMediaData;
        }

        /// <summary>
        /// Loads a raster image
        /// </summary>
        public RasterImageMediaData LoadRasterImage(Guid rasterImageGuid)
        {
            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(rasterImageGuid);

            rasterImageModel.Load();

            // Pixel data, sizes and stride come from the mirrored and rotated image, while
            // AcquisitionInfo comes from the model itself.
            var rasterImage = rasterImageModel.MirrorAndRotate();


            return new RasterImageMediaData(
                rasterImage.PixelData,
                rasterImage.Header.PixelWidth,
                rasterImage.Header.PixelHeight,
                new System.Windows.Size(rasterImage.Header.PixelWidth, rasterImage.Header.PixelHeight),
                rasterImage.Header.Format,
                rasterImage.Header.Stride,
                rasterImage.Header.PhysicalPixelSizeX,
                rasterImage.Header.PhysicalPixelSizeY,
                rasterImageModel.AcquisitionInfo);
        }

        /// <summary>
        /// Loads a custom extension model
        /// </summary>
        public ExtensionModelBag<TModel> LoadExtensionModel<TModel>(Guid extensionMediaGuid)
        {
            var extensionMediaModel = _mediaManager.GetMediaModel<IExtensionMediaModel>(extensionMediaGuid);

            // The model must be the wrapping type because the loader stores the loaded object in
            // its Payload; any other model is rejected before any hook runs.
            if (!(extensionMediaModel is WrappingMediaBaseModel wrappingMbm))
            {
                throw new Exception($"There is no extension model found with guid {extensionMediaGuid}.");
            }

            OnBeforeLoading(wrappingMbm);

            try
            {
                wrappingMbm.Load();

                // This throw sits inside the try, so a payload of the wrong type takes the same
                // OnLoadFailed path as a failed load.
                if (!(wrappingMbm.Payload is TModel))
                {
                    throw new Exception("The payload of the media base model is not of type " + typeof(TModel).Name);
                }
            }
            catch (Exception)
            {
                OnLoadFailed(wrappingMbm);

                throw;
            }

            var extensionMediaData = _queryService.GetExtensionMedia<TModel>(extensionMediaGuid);

            // The callback captures the loaded model and, when the result invokes it, hides that
            // media through the hide workflow with true as the second argument.
            var extensionModelWrap = new ExtensionModelBag<TModel>((TModel)wrappingMbm.Payload, extensionMediaData,
                () =>
                {
                    _hideMediaWorkflow.HideMedia(wrappingMbm, true);
                });

            OnLoaded(wrappingMbm, extensionModelWrap);

            return extensionModelWrap;
        }
    }
}
