using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The categories (workflow phases) under which workspaces are offered in the open media control
    /// and the workspace navigation. One instance per category, so workspaces registered with the
    /// same category are grouped together.
    /// </summary>
    public static class OpenMediaCategories
    {
        /// <summary>Workspaces for examining media.</summary>
        public static readonly WorkspaceCategoryInfo Exam = new WorkspaceCategoryInfo();

        /// <summary>Workspaces for planning and treatment.</summary>
        public static readonly WorkspaceCategoryInfo PlanAndTreat = new WorkspaceCategoryInfo();
    }
}
