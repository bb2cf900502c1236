using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V1.Acquisition;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.MediaImExport.FileExport;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Common.V1.Internal.Acquisition
{
    /// <summary>
    /// The first API version's raster image importer: the second version's, notifying through the first version's
    /// notification client.
    /// </summary>
    internal class RasterImageImporter : V2.Internal.Acquisition.RasterImageImporter, IRasterImageImporter
    {
        /// <summary>
        /// Takes exactly the base's dependencies and passes them on unchanged. INotificationClient
        /// here is the first version's, from Evvovik.Api.Common.V1.CoreServices, and the base
        /// constructor accepts it.
        /// </summary>
        public RasterImageImporter(
            IMediaFactory mediaFactory,
            IPatientManager patientManager,
            INotificationClient notificationClient,
            EvvovikTiffFileExporter exporter,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder containerBuilder,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
            : base(mediaFactory, patientManager, notificationClient, exporter, mediaSummaryGateway, containerBuilder, selectionStrategies, openPatientAndShowMediaWorkflow)
        {
        }
    }
}
