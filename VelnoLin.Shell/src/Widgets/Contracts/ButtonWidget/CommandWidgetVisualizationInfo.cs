namespace VelnoLin.Shell.Widgets.Contracts.ButtonWidget
{
    /// <summary>
    /// How a command widget's button is shown.
    /// </summary>
    public class CommandWidgetVisualizationInfo : WidgetVisualizationInfo
    {
        public string Icon { get; set; }

        /// <summary>
        /// Icon shown for the widget's menu; also its automation name.
        /// </summary>
        public string DisclosureIcon { get; set; }

        public string ToolTip { get; set; }

        public string DisabledToolTip { get; set; }

        /// <summary>
        /// Whether the button is shown in front of the others of its group.
        /// </summary>
        public bool IsForeground { get; set; }

        public string PreferredToolbarGroupName { get; set; }

        /// <summary>
        /// Whether the button toggles.
        /// </summary>
        public bool IsToggle { get; set; }
    }
}
