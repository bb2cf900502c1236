/*
 * Defines an internal type whose Initialize method and both constructors have empty bodies, so
 * calling them has no effect.
 */
namespace Evvovik.Imaging3DModule
{
    internal class InspectableMediaFrameVolPanoramaModel
    {
        private static bool isInitialized;

        internal static void Initialize()
        {
        }

        public InspectableMediaFrameVolPanoramaModel() { }

        static InspectableMediaFrameVolPanoramaModel()
        {
        }
    }
}
