namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The format that lines are to be rendered in. 
    /// </summary>
    public enum LineRenderMode
    {
        /// <summary>
        /// Explicit values start at 1, so a zero-initialised field matches none of these modes.
        /// </summary>
        PointList = 1,
        LineList = 2,
        LineStrip = 3
    }
}
