/*
 * Exposes the handle name string through a static field filled by the type's static constructor.
 */
namespace Evvovik.MediaStorage.DataFilter
{
    public abstract class DirectDentalFilterPluginDefines
    {
        public static string DirectDentalFilterHandleName;

        static DirectDentalFilterPluginDefines()
        {
            DirectDentalFilterPluginDefines.DirectDentalFilterHandleName = "DirectDentalFilterPlugin";
        }
    }
}
