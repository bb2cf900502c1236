/*
 * Adds a handler for attaching a computed raster image to an existing scan by assigning it to the
 * ServiceFacade override during facade initialization. When called, the handler loads the scan,
 * checks its children and creates a new non-initial raster image next to the single initial one.
 * It fills the new image with mapped acquisition info and pixel data, then saves it under write
 * locks on the scan and its existing children. It then sends an import-finished notification and
 * builds a media summary container for the new image, which it converts into the returned DTO.
 */
using Evvovik.Api.AppServices.V2.Client;
using Evvovik.Api.AppServices.V2.Types.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Common;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Evvovik.MediaStorage;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using RasterImageAcquiredInfo = Evvovik.Api.AppServices.V2.Types.Media.RasterImageAcquiredInfo;
using RasterImageAttachInfo = Evvovik.Api.AppServices.V2.Types.Media.RasterImageAttachInfo;

namespace Evvovik.Api.AppServices.V2.Internal.Client.AttachHelper
{
    [OwsFacadeContext(ModuleExecutionContext.UIAgent, ModuleExecutionContext.DataProvider)]
    internal class CommonOwsClientFacadeStubV2 : OwsFacadeStub
    {
        /// <summary>
        /// Injected collaborators shared by Attach: factory and manager for media models,
        /// notification sender, lock manager and the summary builder and gateway used to produce
        /// the returned summary.
        /// </summary>
        private readonly IMediaFactory _mediaFactory;
        private readonly IMediaManager _mediaManager;
        private readonly INotificationSender _notificationClient;
        private readonly ILockManager _lockManager;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        public CommonOwsClientFacadeStubV2(
            IMediaFactory mediaFactory,
            IMediaManager mediaManager,
            INotificationSender notificationClient,
            ILockManager lockManager,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IMediaSummaryGateway mediaSummaryGateway)
        {
            _mediaFactory = mediaFactory;
            _mediaManager = mediaManager;
            _notificationClient = notificationClient;
            _lockManager = lockManager;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaSummaryGateway = mediaSummaryGateway;
        }

        /// <summary>
        /// Registers nothing in the container; this stub only hooks an override in
        /// InitializeFacadeConsumers.
        /// </summary>
        public override void RegisterComponents(IOwsContainer container)
        {
        }

        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
            // Attach is private, so this assignment is the only way callers reach it; until this
            // method runs, the override is not set by this class.
            ServiceFacade.AttachComputedRasterImageOverride = Attach;
        }

        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            // Has no asynchronous setup and returns a task that runs an empty action.
            return Task.Run(() => { });
        }

        /// <summary>
        /// Attaches a raster image...
        /// </summary>
        /// <param name="scanGuid">Guid of the scan where the image shall be attached</param>
        /// <param name="rasterImageAttachInfo">Acquisition info of the new raster image</param>
        /// <param name="pixelData">The data of the raw image</param>
        /// <returns>Information about the acquired raster image</returns>
        private RasterImageAcquiredInfo Attach(Guid scanGuid, RasterImageAttachInfo rasterImageAttachInfo, byte[] pixelData)
        {
            // The scan is loaded as a tree so that its child models can be listed on the next
            // line.
            var scanModel = _mediaManager.LoadTree(_mediaManager.GetMediaModel<IScanModel>(scanGuid));
            // Materialized because the list is checked and queried several times below and reused
            // later for lock guids.
            var models = scanModel.GetAllChildrenModels().ToList();
            // An empty scan passes this check, since All is true for no elements, but it is then
            // rejected by the count check below.
            if (!models.All(mediaBaseModel => mediaBaseModel is IRasterImageModel))
            {
                throw new Exception("Cannot attach a computed image - not all children are raster images.");
            }
            // Rejects scans with zero or several initial children; for example, two initial images
            // give a count of 2 and throw.
            if (models.Count(mediaBaseModel => mediaBaseModel.IsInitial) != 1)
            {
                throw new Exception("Cannot attach a computed image - exactly one initial images is required.");
            }
            // Single cannot fail here, because the checks above guarantee exactly one initial
            // raster image.
            var initialImageModel = models.OfType<IRasterImageModel>().Single(rasterImageModel => rasterImageModel.IsInitial);

            //create the new image
            var newRasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(initialImageModel.MediaDescriptor.LogicalName);

            // Marked non-initial so that a later attach to the same scan still finds exactly one
            // initial image.
            newRasterImageModel.IsInitial = false;
            newRasterImageModel.Name = rasterImageAttachInfo.MediaName;
            newRasterImageModel.CreationTimeStamp = rasterImageAttachInfo.CreationTime;
            ((INewMediaBaseModel)scanModel).AddChild(newRasterImageModel);

            //copy acquisition info
            var acquisitionInfo = new AcquisitionInfoS42();

            // Maps general info, then the orientation marker, into the same acquisition object;
            // the auto-correction info is optional and skipped when null.
            rasterImageAttachInfo.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            rasterImageAttachInfo.OrientationMarker.MapValuesTo(acquisitionInfo);
            rasterImageAttachInfo.AutoCorrAcquisitionInfo?.MapValuesTo(acquisitionInfo);

            // The header takes width, height and pixel format from the caller's info, with the
            // pixel format converted to its WPF form.
            newRasterImageModel.Import(pixelData, new RasterImageHeader(
                rasterImageAttachInfo.ImageHeader.PixelWidth,
                rasterImageAttachInfo.ImageHeader.PixelHeight,
                rasterImageAttachInfo.ImageHeader.PixelFormat.ToWpfPixelFormat()),
                    new AcquisitionInfoSource(acquisitionInfo));

            // The models list was taken before the new image was added, so the locks cover the
            // scan plus each pre-existing child; the HashSet removes duplicate guids.
            var requiredLockGuids = new HashSet<Guid>(models.Select(child => child.Guid)) { scanModel.Guid };
            // Every guid is requested at Write level; if any lock fails, a LockException is thrown
            // before the tree is saved.
            if (!_lockManager.ConditionallyAcquireOrEscalateLocks(requiredLockGuids.ToDictionary(guid => guid, guid => LockLevel.Write), out var acquiredLocks, out var newAcquiredLocks))
            {
                throw new LockException("At least one needed write lock cannot be acquired to execute the attach operation.");
            }

            // The finally block releases or reduces the locks even when saving or preview creation
            // throws.
            try
            {
                // Each node returned by saving the root tree gets its preview image created or
                // refreshed while the locks are held.
                foreach (var child in newRasterImageModel.RootNode.SaveTree())
                {
                    child.CreateOrRefreshPreviewImage();
                }
            }
            finally
            {
                // Both the acquired and the newly acquired lock sets are passed back so that the
                // lock manager can restore the earlier state.
                _lockManager.ReduceOrReleaseLocks(acquiredLocks, newAcquiredLocks);
            }

            // Sent after the locks are released; the patient guid is null when the scan's root has
            // no patient, and the trigger flag is the negation of WasTriggeredByUser.
            _notificationClient.Inform(new ImportFinishedNotification(new[] { newRasterImageModel.Guid }, Guid.Empty, rasterImageAttachInfo.RequestingStationName, !rasterImageAttachInfo.WasTriggeredByUser, scanModel.RootNode.Patient?.Guid));

            //only users of the new api will call this method. However, the app side api currently works
            //only with the regular container. Therefore we need to convert this to the regular container.

            //Build the whole container in order to only catch the image container with matching guid
            //(which is the newly generated image)
            var computedImageContainer = _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySet(newRasterImageModel.Guid, false), false)
                .ToList()
                .OfType<IComputedRasterImageContainer>()
                .Single(computedRasterImageContainer =>
                    computedRasterImageContainer.RasterImage.Guid == newRasterImageModel.Guid);

            // The scan guid is read from the summary container rather than from scanModel.
            return new RasterImageAcquiredInfo
            {
                //In order to not interrupt the patient selection on the station side
                PatientInfo = null,
                RasterImageSummary = ToMediaInfo(scanModel.RootNode.Patient?.Guid, computedImageContainer),
                ScanGuid = computedImageContainer.TryGetScan().Guid
            };
        }

        /// <summary>
        /// Builds the DTO with empty strings for the preview, media and acquisition info URLs.
        /// </summary>
        private static MediaInfo ToMediaInfo(
            Guid? patientId,
            IMediaSummaryContainer container)
        {
            return ToAppServiceDto(container, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Converts an <see cref="IMediaSummaryContainer"/> to a <see cref="MediaInfo"/>.
        /// </summary>
        private static MediaInfo ToAppServiceDto(
            IMediaSummaryContainer mediaSummaryContainer, string previewImageUrl, string url, string acquisitionInfoUrl)
        {
            // Copies identity, hash, name, timestamp, descriptor, X-ray flag and anatomic regions
            // from the container's Info, and returns the anatomic regions as an array.
            return new MediaInfo
            {
                Id = mediaSummaryContainer.Info.Guid,
                ContainerHash = mediaSummaryContainer.Info.Hash,
                Name = mediaSummaryContainer.Info.Name,
                CreationTimeStamp = mediaSummaryContainer.Info.CreationTimeStamp,
                Descriptor = mediaSummaryContainer.Info.MediaDescriptor.ToAppServiceDto(),

                IsXRay = mediaSummaryContainer.Info.IsXRay,
                AnatomicRegions = mediaSummaryContainer.Info.AnatomicRegions.ToArray(),
                //We don't need them on the station side
                Findings = new FindingInfo[0],
                PreviewImageUrl = previewImageUrl,
                Url = url,
                AcquisitionInfoUrl = acquisitionInfoUrl
            };
        }
    }
}
