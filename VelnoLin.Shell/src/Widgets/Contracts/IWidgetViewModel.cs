namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// What a toolbar needs to place a widget view.
    /// </summary>
    public interface IWidgetViewModel
    {
        WidgetCategoryViewModel Category { get; }

        WidgetPresentationSize PresentationSize { get; }
    }
}
