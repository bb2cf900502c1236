namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// The orientation marker of a raster image: its text (e.g. "L") and where it is shown.
    /// </summary>
    public class OrientationMarker
    {
        /// <summary>The marker's text, e.g. "L" or "R".</summary>
        public string LRMark { get; set; }

        public MarkerPosition Position { get; set; }
    }

    /// <summary>
    /// Where on the image an orientation marker is shown.
    /// </summary>
    public enum MarkerPosition
    {
        None,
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
