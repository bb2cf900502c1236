using ConfigMigration.Bootstrapper;
using ConfigMigration.Contracts;
using VelnoLin;
using VelnoLin.Tools.Extensions.Modularity;

namespace ConfigMigration
{
    /// <summary>
    /// ConfigMigration.exe, started by the provisioning's XG configuration migration steps with
    /// -newsidexispath, -oldsidexispath, -masterstation and -pdatapath; the exit code is the migration's.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var bootstrapper = new OwsBootstrapper(BootstrapperConfigMigrationFactory.GetConfiguration(), OwsBootstrapper.Disabled,
                OwsBootstrapper.Disabled, new ModuleFilter(), ModuleExecutionContext.ExecuteAsMainProcess);
            bootstrapper.Run();
            bootstrapper.Container.Resolve<IConfigMigration>().Run(args);
            bootstrapper.Shutdown();
        }
    }
}
