/*
 * Backup share locations and whether the local share or the remote share applies.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
    public interface ISqlServerFormalDbBackupData
    {
        bool IsBackupShareLocal { get; }

        string RemoteBackupShare { get; }

        string LocalBackupShare { get; }
    }
}
