/*
 * Enumerates the toolbar categories that the second IWidgetRegistrar overload takes.
 */
namespace Evvovik.Api.Common.V2.Widgets
{
    public enum ToolbarCategory
    {
        All,
        AllExaminationWorkspaces,
        LightDesk,
        MediaCompare,
        Imaging3D,
        PrintPreview
    }
}
