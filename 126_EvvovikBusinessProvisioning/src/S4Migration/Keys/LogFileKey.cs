/*
 * Log file keys; values equal property names, for example Standard returns "Standard".
 */
namespace Evvovik.Business.Provisioning.S4Migration.Keys
{
    public static class LogFileKey
    {
        public static string Standard => nameof(Standard);
        public static string ResetDatabase => nameof(ResetDatabase);
    }
}
