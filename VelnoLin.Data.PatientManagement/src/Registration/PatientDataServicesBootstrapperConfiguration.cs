using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.PatientManagement.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the patient data services over the server's database,
    /// and the patient storage over it, the media records and the chunk storage on the media share.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class PatientDataServicesBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IPatientDataService>(() => new PatientDataService(container.Resolve<ISessionFactory>())).Singleton();
                // The same service for a controller on the data services' base (011), which takes the records' CRUD calls.
                config.Register<IDataServiceBase<PatientDto>>(() => (PatientDataService)container.Resolve<IPatientDataService>()).Singleton();
                config.Register<IPatientCompactDataService>(() => new PatientCompactDataService(container.Resolve<ISessionFactory>())).Singleton();
                config.Register<IPatientStorageService>(() => new PatientStorageService(
                    container.Resolve<ISessionFactory>(),
                    container.Resolve<IMediaBaseDataService>(),
                    container.Resolve<IChunkRepository>(),
                    container.Resolve<IMediaShare>())).Singleton();
            });
        }
    }
}
