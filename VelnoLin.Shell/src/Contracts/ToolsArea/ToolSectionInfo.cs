using System;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    /// <summary>
    /// A section of the tools area.
    /// </summary>
    public class ToolSectionInfo
    {
        /// <param name="orderHint">Position among the sections; null places the section last.</param>
        public ToolSectionInfo(Guid key, string displayName, int? orderHint)
        {
            Key = key;
            DisplayName = displayName;
            OrderHint = orderHint ?? int.MaxValue;
        }

        public Guid Key { get; }

        public string DisplayName { get; }

        public int OrderHint { get; }
    }
}
