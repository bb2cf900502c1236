/*
 * Declares the non-legacy Business.Imaging3D module with load order 100000; it adds no members.
 */
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.Imaging3D
{
    [OwsModule(ModuleName = "Business.Imaging3D", IsLegacy = false, LoadOrder = 100000)]
    public class MediaDisplayModule : OwsModuleBase
    {
    }
}
