/*
 * Enumerates the widget categories that each IWidgetRegistrar overload requires.
 */
namespace Evvovik.Api.Common.V2.Widgets
{
    public enum WidgetCategory
    {
        UserDefined,
        FrameManipulation,
        WorkspaceManipulation,
        Info,
        Layout,
        Analysis,
        Printing
    }
}
