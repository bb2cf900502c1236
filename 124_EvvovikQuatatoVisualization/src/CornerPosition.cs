namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Where a text is placed relative to its anchor point.
    /// </summary>
    public enum CornerPosition
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }
}
