namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Where a dockable view is shown.
    /// </summary>
    public enum DockAbleViewState
    {
        Docked,
        AutoHidden,
        Floating,
        WindowCollapse
    }
}
