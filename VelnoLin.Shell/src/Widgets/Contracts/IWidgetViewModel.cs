namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// What a toolbar needs to place a widget view.
    /// </summary>
    public interface IWidgetViewModel
    {
        /// <summary>The id of the widget shown.</summary>
        string Id { get; }

        WidgetCategoryViewModel Category { get; }

        WidgetPresentationSize PresentationSize { get; }
    }
}
