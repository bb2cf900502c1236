namespace VelnoLin.Tools.Types
{
    /// <summary>A position within a rectangle (e.g. where an orientation marker is shown on an image).</summary>
    public enum Alignment2D
    {
        None = 0,
        TopLeft = 1,
        Top = 2,
        TopRight = 3,
        Left = 4,
        Center = 5,
        Right = 6,
        BottomLeft = 7,
        Bottom = 8,
        BottomRight = 9
    }
}
