/*
 * Holds the strings for one context menu item: name, text, normal and disabled tooltips, icon and
 * icon brush resource keys, and category key.
 */
namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    internal sealed class ContextMenuItemResources
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string DisabledToolTip { get; set; }
        public string IconResourceKey { get; set; }
        public string IconBrushResourceKey { get; set; }
        public string CategoryKey { get; set; }
    }
}
