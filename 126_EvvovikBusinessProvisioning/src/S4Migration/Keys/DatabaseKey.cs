/*
 * Database keys; each value equals its property name, for example XG returns "XG".
 */
namespace Evvovik.Business.Provisioning.S4Migration.Keys
{
    public static class DatabaseKey
    {
        public static string S4 => nameof(S4);
        public static string S4Legacy => nameof(S4Legacy);
        public static string XG => nameof(XG);
    }
}
