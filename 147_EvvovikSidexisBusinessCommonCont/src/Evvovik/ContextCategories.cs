using VelnoLin.Tools.Context;

namespace Evvovik
{
    /// <summary>
    /// The shell areas of the output (export) screens that views are placed in.
    /// </summary>
    public static class ContextCategories
    {
        /// <summary>The main content of the control panel.</summary>
        public static readonly ContextCategory ControlPanelContent = ContextCategory.ControlPanelContent;

        /// <summary>The action area of the control panel.</summary>
        public static readonly ContextCategory ControlPanelActions = ContextCategory.ControlPanelActions;

        /// <summary>The data and preview area.</summary>
        public static readonly ContextCategory DataAndPreview = ContextCategory.DataAndPreview;

        /// <summary>The display content area.</summary>
        public static readonly ContextCategory DisplayContent = ContextCategory.DisplayContent;
    }
}
