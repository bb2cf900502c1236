namespace Evvovik.Sidexis.Business.Common.Contracts.Settings
{
    /// <summary>
    /// A settings page whose saved changes need a restart of the clients, the server or the
    /// SIDEXIS link server; the settings explorer names them after saving and clears the flags.
    /// </summary>
    public interface IRestartRequirements
    {
        bool IsRestartOfAllClientsRequired { get; set; }

        bool IsServerRestartRequired { get; set; }

        bool IsSidexisLinkServerRestartRequired { get; set; }
    }
}
