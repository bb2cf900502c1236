/*
 * Lazily creates one shared ResourceManager on first access for reading this assembly's embedded
 * Properties resources.
 */
using System.Resources;
using System.Reflection;
using Evvovik.HomeScreen.Resources.Properties;

namespace Evvovik.HomeScreen.Resources
{
    public class Manager
    {        
        private static ResourceManager _resourceManager;

        public static ResourceManager Instance
        {
            get
            {
                if (_resourceManager == null)
                {
                    // The base name must match the embedded resource's full name, or lookups fail
                    // only when a string is read.
                    _resourceManager = new ResourceManager("Evvovik.HomeScreen.Resources.Properties.Resources", Assembly.GetExecutingAssembly());
                }
                return _resourceManager;
            }
        }
    }
}
