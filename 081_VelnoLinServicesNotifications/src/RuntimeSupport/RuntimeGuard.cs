/*
 * Provides a static Initialize entry point with an empty body, alongside a static flag.
 */
namespace RuntimeSupport
{
    internal class RuntimeGuard
    {
        private static bool initialized;
        internal static void Initialize() {
        }

    }
}
