using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Shell.Contracts.ToolsArea;

namespace VelnoLin.Shell.ToolsArea
{
    /// <summary>
    /// Keeps the sections and tools modules register for the tools area.
    /// </summary>
    public class ToolsAreaRepository : IToolsAreaRegistrar, IToolsAreaRepository
    {
        /// <summary>
        /// One lock guards both lists. The getters return copies, so callers can enumerate them
        /// without holding the lock.
        /// </summary>
        private readonly object _sync = new object();
        private readonly List<ToolSectionInfo> _sections = new List<ToolSectionInfo>();
        private readonly List<ToolInfo> _tools = new List<ToolInfo>();

        public void RegisterSection(ToolSectionInfo toolSectionInfo)
        {
            lock (_sync)
            {
                // A section with the same key replaces the earlier one: the last registration
                // wins.
                _sections.RemoveAll(section => section.Key == toolSectionInfo.Key);
                _sections.Add(toolSectionInfo);
            }
        }

        public void RegisterTool<T>(ToolInfo<T> toolInfo) where T : UIElement
        {
            Add(toolInfo);
        }

        public IEnumerable<ToolSectionInfo> GetSections()
        {
            lock (_sync)
            {
                // Materialized inside the lock; a lazy query would read the list after the lock is
                // released. OrderBy is stable, so sections with equal OrderHint keep their
                // registration order.
                return _sections.OrderBy(section => section.OrderHint).ToList();
            }
        }

        public IEnumerable<ToolInfo> GetTools()
        {
            lock (_sync)
            {
                return _tools.ToList();
            }
        }

        /// <summary>
        /// Tools are not deduplicated; registering the same tool twice lists it twice.
        /// </summary>
        internal void Add(ToolInfo toolInfo)
        {
            lock (_sync)
            {
                _tools.Add(toolInfo);
            }
        }
    }
}
