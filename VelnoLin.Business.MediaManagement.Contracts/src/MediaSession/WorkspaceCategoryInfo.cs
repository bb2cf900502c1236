
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The category (phase) a workspace is listed under in the open media control.
    /// </summary>
    public class WorkspaceCategoryInfo
    {
        public WorkspaceCategoryInfo()
        {
        }

        public WorkspaceCategoryInfo(string displayName, string iconResourceKey, string toolTip, string phaseKey)
        {
            DisplayName = displayName;
            IconResourceKey = iconResourceKey;
            ToolTip = toolTip;
            PhaseKey = phaseKey;
        }

        public string DisplayName { get; }

        public string IconResourceKey { get; }

        public string ToolTip { get; }

        /// <summary>
        /// The key of the workflow phase the category belongs to.
        /// </summary>
        public string PhaseKey { get; }
    }
}
