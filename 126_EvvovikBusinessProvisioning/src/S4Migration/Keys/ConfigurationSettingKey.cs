/*
 * Configuration setting keys whose string values are their own property names through nameof; for
 * example, LogFile returns "LogFile". Renaming a property silently changes its key string.
 */
namespace Evvovik.Business.Provisioning.S4Migration.Keys
{
    public static class ConfigurationSettingKey
    {
        public static string LogFile => nameof(LogFile);
        public static string PreviewImageGeneratorTool => nameof(PreviewImageGeneratorTool);
        public static string ClientProvisioningWizard => nameof(ClientProvisioningWizard);
        public static string BackupTimeoutSeconds => nameof(BackupTimeoutSeconds);
        public static string S4AdminHibernateConfigFile => nameof(S4AdminHibernateConfigFile);
        public static string XgHibernateConfigFile => nameof(XgHibernateConfigFile);
    }
}
