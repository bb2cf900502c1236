/*
 * Lazily creates a single ResourceManager for the resource set named after Properties.Resources in
 * the executing assembly and hands it out through a static property.
 */
using System.Reflection;
using System.Resources;

namespace Evvovik.SettingsManagement.Resources
{
    public static class Manager
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager Instance
        {
            get
            {
                // The first read creates the manager, and later reads return that same object.
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("Evvovik.SettingsManagement.Resources.Properties.Resources",
                        Assembly.GetExecutingAssembly());
                return _resourceManager;
            }
        }
    }
}
