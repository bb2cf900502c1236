using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Module defining bindings for OwsModularize framework.
    /// </summary>
    [OwsModuleAttribute(ModuleName = "Business.MediaDisplay")]
    public class MediaDisplayModule : OwsModuleBase
    {
        /// <summary>
        /// <see cref="MediaDisplayModule"/> is default constructable.
        /// </summary>
        public MediaDisplayModule()
        {
        }
    }
}
