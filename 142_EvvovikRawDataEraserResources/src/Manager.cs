/*
 * Lazily builds one ResourceManager over the assembly's embedded Properties.Resources table and
 * caches it in a static field for all callers.
 */
using System.Reflection;
using System.Resources;

namespace Evvovik.RawDataEraser.Resources
{
    public class Manager
    {
        private static ResourceManager _resourceManager;
        public static ResourceManager Instance
        {
            // The base name must match the embedded resource name exactly, or later lookups throw
            // MissingManifestResourceException.
            get { return _resourceManager ?? (_resourceManager = new ResourceManager("Evvovik.RawDataEraser.Resources.Properties.Resources", Assembly.GetExecutingAssembly())); }
        }
    }
}
