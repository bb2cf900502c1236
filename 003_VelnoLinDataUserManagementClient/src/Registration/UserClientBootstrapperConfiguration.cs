using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Services.Client.Registration;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.UserManagement.Client.Registration
{
    /// <summary>
    /// In the processes that reach the data services over HTTP (every role but the service and device processes,
    /// which host them), the user and role data services are the data services' ones, reached through this
    /// assembly's clients.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.RestClient, RestRole.PreviewImageGen, RestRole.ImageTransfer)]
    public class UserClientBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterDataServiceClient<IUserDataService, UserDataServiceClient>();
            container.RegisterDataServiceClient<IRoleDataService, RoleDataServiceClient>();
        }
    }
}
