/*
 * Key values equal their property names through nameof, so renaming a property changes its key.
 */
namespace Evvovik.Business.Provisioning.S4Migration.Keys
{
    public static class ConfigurationFileKey
    {
        public static string S4AdminHibernateConfig => nameof(S4AdminHibernateConfig);
        public static string XgHibernateConfig => nameof(XgHibernateConfig);
    }
}
