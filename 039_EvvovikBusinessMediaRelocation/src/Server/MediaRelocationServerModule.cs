/*
 * Hosts the outsourced media migration data service in the Server role during module
 * initialization, under the same "mediaMigration" name the client proxy is registered with.
 */
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

namespace Evvovik.Business.MediaRelocation.Server
{
    [OwsModule(ModuleName = "Business.MediaRelocation.Server", IncludeInRoles = "Server")]
    public class MediaRelocationServerModule : OwsModuleBase
    {
        public override void OnInitialization(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
        {
            container.RegisterHost<IOutsourcedMediaMigrationDataService, OutsourcedMediaMigrationDataService>(
                "mediaMigration");
        }
    }
}
