namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// How a registered widget is shown: its category header, size and name.
    /// </summary>
    public class WidgetVisualizationInfo
    {
        public WidgetCategoryViewModel Category { get; set; }

        public WidgetPresentationSize PresentationSize { get; set; }

        public string Name { get; set; }
    }
}
