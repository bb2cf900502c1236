/*
 * Static holder with an initialized flag; Initialize returns without doing any work.
 */
namespace MediaStorageSupport {
    internal class RuntimeSupport {
        private static bool initialized;
        internal static void Initialize() {
        }

        static RuntimeSupport() {
        }
    }
}
