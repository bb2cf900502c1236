/*
 * Holds a static flag that the static constructor resets to false by calling Initialize.
 */
namespace Evvovik.SiteManagement
{
    internal class DialogResult
    {
        private static bool initialized;

        /// <summary>
        /// Callable again after type load to reset the flag.
        /// </summary>
        internal static void Initialize()
        {initialized = false;
        }

        public DialogResult()
        {
        }

        static DialogResult()
        {Initialize();
        }

    }
}
