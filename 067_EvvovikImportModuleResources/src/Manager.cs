/*
 * Lazily creates one ResourceManager over the executing assembly's embedded resources and hands
 * the same instance to every caller through a static property.
 */
using System.Reflection;
using System.Resources;

namespace Evvovik.ImportModule.Resources
{
    /// <summary>
    /// manages resources
    /// </summary>
    public class Manager
    {
        #region private variable
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static ResourceManager _resourceManager;
        #endregion

        #region public properties

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ResourceManager Instance
        {
            get
            {
                // Only the first read builds the manager; later reads return the cached one.
                if (_resourceManager == null)
                {
                    // The base name must match the embedded resource's full name for lookups to
                    // succeed.
                    _resourceManager = new ResourceManager("Evvovik.ImportModule.Resources.Properties.Resources", Assembly.GetExecutingAssembly());
                }

                return _resourceManager;
            }
        }
        #endregion
    }
}
