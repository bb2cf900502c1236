namespace Evvovik.Sidexis.Presentation.Common
{
    /// <summary>
    /// The visual states of an accordion item's expander, including the two transitions.
    /// </summary>
    public enum ExpanderState
    {
        Collapsed,
        Expanding,
        Open,
        Collapsing
    }
}
