/*
 * Declares an empty module class tagged with the module name Business.MediaDisplay.
 */
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.MediaDisplay
{
    [OwsModule(ModuleName = "Business.MediaDisplay")]
    public class MediaDisplayModule : OwsModuleBase
    {
    }
}
