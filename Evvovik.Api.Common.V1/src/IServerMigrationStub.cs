using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.ServerMigration;
using Evvovik.Api.Common.V1.Settings;

namespace Evvovik.Api.Common.V1
{
    /// <summary>
    /// A server migration step of an add-on of the first API version.
    /// </summary>
    public interface IServerMigrationStub
    {
        /// <summary>
        /// Runs before the clients may connect to the application services.
        /// </summary>
        void MigrateMetadataSync(Evvovik.Api.Common.V2.CoreServices.ILogger logger,
            IDomainModelQueryService domainModelQueryService, INamespaceDefiner namespaceDefiner,
            INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint);

        /// <summary>
        /// Runs in the background; the clients need not wait for it.
        /// </summary>
        void MigrateMetadataAsync(Evvovik.Api.Common.V2.CoreServices.ILogger logger,
            IDomainModelQueryService domainModelQueryService, INamespaceDefiner namespaceDefiner,
            INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint);
    }
}
