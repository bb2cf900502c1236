namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The category a widget is registered in: a kind, or a display name for categories named by
    /// the module itself.
    /// </summary>
    public class WidgetCategoryModel
    {
        public WidgetCategories Type { get; set; }

        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName ?? Type.ToString();
        }
    }
}
