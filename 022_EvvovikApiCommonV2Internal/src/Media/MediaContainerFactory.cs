/*
 * Converts internal media models and summary containers into the public API container types. Both
 * public ToApi overloads end in the same private dispatch, which needs a model and its container
 * together. Starting from a model, the summary helper supplies the container that represents it.
 * Starting from a container, the media manager loads the model by the container's Guid. The
 * dispatch then picks a result by the container's runtime type and falls back to an
 * UnknownContainer for anything it does not recognise.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Common.V2.Media;
using IMediaContainer = Evvovik.Api.Common.V2.Media.IMediaContainer;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class MediaContainerFactory
	{
		private readonly VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.IMediaBaseModelToSummaryHelper _mediaBaseModelToSummaryHelper;
		private readonly IMediaManager _mediaManager;

		public MediaContainerFactory(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, IMediaManager mediaManager)
		{
			_mediaBaseModelToSummaryHelper = mediaBaseModelToSummaryHelper;
			_mediaManager = mediaManager;
		}

		public IMediaContainer ToApi(IMediaBaseModel mediaBaseModel)
		{
			var circularContainer = _mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaBaseModel);

			return ToApi(mediaBaseModel, circularContainer);
		}

		public IMediaContainer ToApi(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer container)
        {
			// Each call does one media-manager load keyed by container.Info.Guid, so converting
			// many containers costs one lookup per item.
			var mediaBaseModel = _mediaManager.GetMediaModel<IMediaBaseModel>(container.Info.Guid);

			return ToApi(mediaBaseModel, container);
		}

		private static IMediaContainer ToApi(IMediaBaseModel mediaBaseModel, VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer container)
        {
			switch (container)
			{
				case VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImageContainer:

					switch (rasterImageContainer)
					{
						// Computed and original raster containers are tested before the plain
						// raster fallback. A container that implements both interfaces takes the
						// computed branch because that branch is checked first.
						case VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IComputedRasterImageContainer computedRasterImageContainer:
                            return computedRasterImageContainer.ToApi(mediaBaseModel);

                        case VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IOriginalRasterImageContainer originalRasterImageContainer:
                            return originalRasterImageContainer.ToApi(mediaBaseModel);

						default:
                            // A raster container of neither subtype becomes a plain
                            // RasterImageContainer, built from the image summary and whatever scan
                            // the helper finds for that image.
                            return new RasterImageContainer(rasterImageContainer.ToApiRasterImage(mediaBaseModel), rasterImageContainer.TryGetScanFromRasterImage(mediaBaseModel));
					}

				case VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IExtensionContainer extensionContainer:
					// Extension containers convert without using the media model.
					return extensionContainer.ToApi();

				default:
					return new UnknownContainer();
			}
		}
	}
}
