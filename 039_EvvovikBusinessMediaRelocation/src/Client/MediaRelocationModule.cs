/*
 * Registers the client side of media relocation during pre-initialization: the relocator model, a
 * client proxy for the migration data service under the name "mediaMigration", and the workflow as
 * a single instance. The module loads only in the Client role and depends on
 * Presentation.Sidexis3GApp.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.MediaRelocation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

namespace Evvovik.Business.MediaRelocation.Client
{
    [OwsModule(ModuleName = "Business.MediaRelocation.Client", IncludeInRoles = "Client",
        IsLegacy = false, LoadOrder = 100000, DependsOn = new[] { "Presentation.Sidexis3GApp" })]
    public class MediaRelocationModule : OwsModuleBase
    {
        public override void OnPreInitialization(IOwsContainer container)
        {
            container.Register<IMediaRelocatorModel, MediaRelocatorModel>();
            // The name has to match the one the server module hosts the service under.
            container.RegisterClientProxy<IOutsourcedMediaMigrationDataService>("mediaMigration");
            container.RegisterSingletonInstance<IMediaRelocationWorkflow, MediaRelocationClientWorkflow>();
        }
    }
}
