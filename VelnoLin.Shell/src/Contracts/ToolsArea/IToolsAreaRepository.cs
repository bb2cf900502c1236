using System.Collections.Generic;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    /// <summary>
    /// The registered sections and tools of the tools area.
    /// </summary>
    public interface IToolsAreaRepository
    {
        /// <summary>
        /// The sections ordered by their order hint.
        /// </summary>
        IEnumerable<ToolSectionInfo> GetSections();

        /// <summary>
        /// The tools in registration order.
        /// </summary>
        IEnumerable<ToolInfo> GetTools();
    }
}
