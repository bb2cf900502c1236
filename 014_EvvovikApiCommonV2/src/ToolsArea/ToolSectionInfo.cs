using System;

namespace Evvovik.Api.Common.V2.ToolsArea
{
    /// <summary>
    ///   Provides information about registered tools sections.
    ///   A tool section will be shown as a separate tab-section.
    ///   Tools are registered under such a section-key via the <see cref="IToolsAreaService" />.
    ///   For more information please look at <see cref="IToolsAreaService.RegisterTool{T}" /> method.
    /// </summary>
    public class ToolSectionInfo
    {
        /// <summary>
        ///   Creates a new instance of the <see cref="ToolSectionInfo" /> class.
        /// </summary>
        /// <param name="key">The key that uniquely identifies the section.</param>
        /// <param name="displayName">The display name of the tool section that is shown to the user.</param>
        /// <param name="orderHint">The order hint for ordering all tool sections. If no order hint is provided the section will be ordered at the end.</param>
        public ToolSectionInfo(Guid key, string displayName, int? orderHint = null)
        {
            // The key is stored as given, so Guid.Empty is accepted and uniqueness is up to the
            // caller.
            Key = key;
            DisplayName = displayName;
            // A null order hint places the section after all sections that have one.
            OrderHint = orderHint;
        }

        /// <summary>
        /// The key that uniquely identifies a tool section.
        /// </summary>
        public Guid Key { get; }

        /// <summary>
        /// The display name of the tool section that is shown to the user
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// The order hint for ordering all tool sections.
        /// If <code>null</code> is provided the tool section is ordered at the end.
        /// </summary>
        public int? OrderHint { get; }
    }
}
