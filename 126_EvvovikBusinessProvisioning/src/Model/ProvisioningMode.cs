/*
 * The kinds of provisioning run, from first installation through update, migration and repair to
 * uninstall.
 */
namespace Evvovik.Business.Provisioning.Model
{
    public enum ProvisioningMode
    {
        FirstInstallation,
        Update,
        XgMigration,
        Repair,
        Uninstall
    }
}
