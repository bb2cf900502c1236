using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Common.V1.Shell;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// The first API version's widget registrar: the second version's, on the first version's pool.
    /// </summary>
    internal class WidgetRegistrar : V2.Internal.Widgets.WidgetRegistrar, IWidgetRegistrar
    {
        public WidgetRegistrar(IOwsContainer container, ISidexisWidgetOrderRule sidexisWidgetOrderRule, WidgetConfigurationPool configurationPool)
            : base(container, sidexisWidgetOrderRule, configurationPool)
        {
        }
    }
}
