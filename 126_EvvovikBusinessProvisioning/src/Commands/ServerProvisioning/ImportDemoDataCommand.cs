/*
 * Holds the demo data folder and the executable path used by the demo data import step, both
 * exposed through IImportDemoData as plain strings with no checks.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepImportDemoDataDescription))]
    public class ImportDemoDataCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IImportDemoData
    {
        public string DemoDataFolder { get; set; }

        public string SidexisExe { get; set; }
    }
}
