/*
 * How the provisioning application runs: normally with UI, or unattended with UI, with or without
 * ignoring errors.
 */
namespace Evvovik.Business.Provisioning.ExecutionStrategies
{
    public enum ProvisioningApplicationBehavior
    {
        NormalWithUi,
        UnattendedIgnoringErrorsWithUi,
        UnattendedWithUi
    }
}
