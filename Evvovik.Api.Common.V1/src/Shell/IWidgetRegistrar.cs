namespace Evvovik.Api.Common.V1.Shell
{
    /// <summary>
    /// Registers toolbar widgets of add-ons of the first API version with the shell.
    /// </summary>
    public interface IWidgetRegistrar : Evvovik.Api.Common.V2.Widgets.IWidgetRegistrar
    {
    }
}
