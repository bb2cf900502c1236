namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The space a widget view takes on a toolbar.
    /// </summary>
    public enum WidgetPresentationSize
    {
        Small,
        Medium,
        Middle,
        Large,
        Double
    }
}
