namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The category header a toolbar shows above its widgets.
    /// </summary>
    public class WidgetCategoryViewModel
    {
        public string DisplayName { get; set; }
    }
}
