/*
 * Extension methods that write Debug-level trace lines for method entry, steps and exit. The
 * compiler fills in the calling member's name through CallerMemberName, and a null logger writes
 * nothing.
 */
using System.Runtime.CompilerServices;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Fundamentals.Logging
{
    public static class Helpers
    {
        public static string GetCallerName([CallerMemberName] string caller = null)
        {
            return caller;
        }

        public static void LogMethodEntry(this ILogger logger, string message = "", [CallerMemberName] string caller = null)
        {
            // Called from Save with message "id=3", this logs "Save - method entered id=3".
            logger?.Debug(caller + " - method entered " + message);
        }

        public static void LogMethodStep(this ILogger logger, string step = "somewhere", [CallerMemberName] string caller = null)
        {
            logger?.Debug(caller + " - method @step <" + step + ">");
        }

        public static void LogMethodExit(this ILogger logger, [CallerMemberName] string caller = null)
        {
            logger?.Debug(caller + " - method leave");
        }
    }
}
