/*
 * Declares the Business.Reporting module, load order 100000, depending on
 * Presentation.Sidexis3GApp.
 */
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.Reporting
{
  [OwsModule(ModuleName = "Business.Reporting", LoadOrder = 100000, DependsOn = new[] { "Presentation.Sidexis3GApp" }, IsLegacy = false)]
  public class Module : OwsModuleBase
  {
  }
}
