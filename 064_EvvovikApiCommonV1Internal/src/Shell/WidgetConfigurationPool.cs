namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// The widget configurations of the first API version's add-ons: the second version's pool.
    /// </summary>
    internal class WidgetConfigurationPool : V2.Internal.Widgets.WidgetConfigurationPool
    {
    }
}
