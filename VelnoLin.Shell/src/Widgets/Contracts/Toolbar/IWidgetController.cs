namespace VelnoLin.Shell.Widgets.Contracts.Toolbar
{
    /// <summary>
    /// Puts the widgets a collect policy reports into a toolbar.
    /// </summary>
    public interface IWidgetController
    {
        IToolbarModel ToolbarModel { get; }
    }
}
