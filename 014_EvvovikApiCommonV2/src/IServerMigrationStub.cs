using Evvovik.Api.Common.V2.CoreServices;
using Evvovik.Api.Common.V2.Metadata;
using Evvovik.Api.Common.V2.ServerMigration;
using Evvovik.Api.Common.V2.Settings;

namespace Evvovik.Api.Common.V2
{
    /// <summary>
    /// Represents a specific server migration step.
    /// </summary>
    public interface IServerMigrationStub
    {
        /// <summary>
        /// The migration occurs synchronous. It blocks the starting of all GUI clients until it finishes.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        /// <param name="domainModelQueryService">The <see cref="IDomainModelQueryService"/>.</param>
        /// <param name="namespaceDefiner">The <see cref="INamespaceDefiner"/>.</param>
        /// <param name="namespaceLocator">The <see cref="INamespaceLocator"/>.</param>
        /// <param name="settingsGateway">The <see cref="ISettingsGateway"/>.</param>
        /// <param name="appServicesEndpoint">The application services endpoint.</param>
        void MigrateMetadataSync(ILogger logger,
            IDomainModelQueryService domainModelQueryService, INamespaceDefiner namespaceDefiner,
            INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint);

        /// <summary>
        /// The migration occurs asynchronous. The event loop will apply the registered paths and
        /// quit waiting for this migration stub to return.
        /// After that the other GUI clients may connect to the application services.
        /// 
        /// Please be aware that thread synchronization for <see cref="INamespaceDefiner"/> is
        /// limited to namespace mutation and can not be ensured for metadata store mutation.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        /// <param name="domainModelQueryService">The <see cref="IDomainModelQueryService"/>.</param>
        /// <param name="namespaceDefiner">The <see cref="INamespaceDefiner"/>.</param>
        /// <param name="namespaceLocator">The <see cref="INamespaceLocator"/>.</param>
        /// <param name="settingsGateway">The <see cref="ISettingsGateway"/>.</param>
        /// <param name="appServicesEndpoint">The application services endpoint.</param>
        void MigrateMetadataAsync(ILogger logger,
            IDomainModelQueryService domainModelQueryService, INamespaceDefiner namespaceDefiner,
            INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint);
    }
}
