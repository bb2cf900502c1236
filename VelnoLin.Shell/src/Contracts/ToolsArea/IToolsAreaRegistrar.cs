using System.Windows;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    /// <summary>
    /// Where modules register the sections and tools of the tools area.
    /// </summary>
    public interface IToolsAreaRegistrar
    {
        /// <summary>
        /// Registers the section; a section with the same key is replaced.
        /// </summary>
        void RegisterSection(ToolSectionInfo toolSectionInfo);

        void RegisterTool<T>(ToolInfo<T> toolInfo) where T : UIElement;
    }
}
