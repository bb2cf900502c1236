/*
 * Lazily builds one ResourceManager over the resources embedded in this assembly, then hands the
 * same cached instance to every caller of Instance.
 */
using System.Reflection;
using System.Resources;

namespace Evvovik.Import.Resources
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
                    // Looks resources up by this embedded base name in the assembly that contains
                    // this class.
                    _resourceManager = new ResourceManager("Evvovik.Import.Resources.Properties.Resources", Assembly.GetExecutingAssembly());
                }

                return _resourceManager;
            }
        }
    }
}
