namespace VelnoLin.Shell.Widgets.Contracts.Toolbar
{
    /// <summary>
    /// Shows a toolbar while the current workspace wants it.
    /// </summary>
    public interface IToolbarVisibilityController
    {
    }
}
