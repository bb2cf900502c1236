using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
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
    /// importers create. The data services and the user manager are resolved when first used; the findings are
    /// stored through the finding data service's client (a store of finding records). The server takes the manager for
    /// the DICOM converter of its media eraser's rescue export.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service)]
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
                        () => container.Resolve<IFindingDataService>() as IDataServiceBase<FindingDto>,
                        () => container.Resolve<IMediaBaseDataService>(),
                        () => container.Resolve<IUserManager>(),
                        () => container.Resolve<ILocker>()))
                    .SetRole<IFindingManager>()
                    .Singleton();
            });
        }
    }
}
