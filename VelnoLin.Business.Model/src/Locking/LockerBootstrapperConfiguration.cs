using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.Locking
{
    /// <summary>
    /// Registers the station's locker: one <see cref="Locker"/> over the lock manager that the lock client's
    /// configuration registers.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class LockerBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // Built on first resolve, when the lock manager is there.
            container.Fluent(config =>
            {
                config
                    .Register<ILocker>(() => new Locker(container.Resolve<ILockManager>()))
                    .Singleton();
            });
        }
    }
}
