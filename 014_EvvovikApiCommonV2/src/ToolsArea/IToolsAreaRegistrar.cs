/*
 * Declares registration of tool sections and of tools, where each tool's type parameter must be a
 * WPF UIElement.
 */
using System.Windows;

namespace Evvovik.Api.Common.V2.ToolsArea
{
    public interface IToolsAreaRegistrar
    {
        void RegisterSection(ToolSectionInfo toolSectionInfo);

        void RegisterTool<T>(ToolInfo<T> toolInfo) where T : UIElement;
    }
}
