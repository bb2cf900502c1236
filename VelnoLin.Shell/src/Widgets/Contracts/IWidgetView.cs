namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The view of a widget on a toolbar.
    /// </summary>
    public interface IWidgetView
    {
        IWidgetViewModel ViewModel { get; set; }
    }
}
