/*
 * Client for the media summary data service: it hands its configuration and logger to ClientBase
 * and reports a fixed service name through the overridden ServiceName property.
 */
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <inheritdoc cref="VelnoLin.Data.MediaManagement.Contracts.IMediaSummaryDataService"/>
    public class MediaSummaryDataServiceClient : ClientBase, IMediaSummaryDataService
    {
        /// <summary>
        /// Set once in the constructor and returned unchanged by ServiceName.
        /// </summary>
        readonly string serviceName;

        /// <summary>
        /// Constructor
        /// </summary>
        public MediaSummaryDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
            // Assigned after the base constructor has finished, so ServiceName returns this name
            // only once construction completes.
            serviceName = "MediaSummaryDataService";
        }

        /// <inheritdoc/>
        public override string ServiceName => serviceName;
    }
}
