using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.FindingManagement.Registration
{
    /// <summary>
    /// Registers the application's finding manager, and <see cref="FindingModel"/> as the new finding the
    /// importers create. The data services are resolved when first used: the findings are stored through the
    /// registered store of finding records, else through the finding data service if it is one; the media data
    /// service and the user manager are taken only if they are registered.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class FindingManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Register<IFindingModel, FindingModel>();
            container.Fluent(config =>
            {
                config
                    .Register(() => new FindingManager(
                        () => container.Resolve<IFindingDataService>(),
                        () => container.IsTypeRegistered<IDataServiceBase<FindingDto>>()
                            ? container.Resolve<IDataServiceBase<FindingDto>>()
                            : container.Resolve<IFindingDataService>() as IDataServiceBase<FindingDto>,
                        () => container.IsTypeRegistered<IMediaBaseDataService>() ? container.Resolve<IMediaBaseDataService>() : null,
                        () => container.IsTypeRegistered<IUserManager>() ? container.Resolve<IUserManager>() : null))
                    .SetRole<IFindingManager>()
                    .Singleton();
            });
        }
    }
}
