using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Client.Registration;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.PatientManagement.Client.Registration
{
    /// <summary>
    /// In the processes that reach the data services over HTTP (every role but the service and device processes,
    /// which host them), the patient data services are the data services' ones, reached through this assembly's
    /// clients.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.RestClient, RestRole.PreviewImageGen, RestRole.ImageTransfer)]
    public class PatientClientBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterDataServiceClient<IPatientCompactDataService, PatientCompactDataServiceClient>();
            container.RegisterDataServiceClient<IPatientDataService, PatientDataServiceClient>();
            container.RegisterDataServiceClient<ILegacyPatientDataService, PatientDataServiceClient>();
            container.RegisterDataServiceClient<IPatientStorageService, PatientStorageServiceClient>();
        }
    }
}
