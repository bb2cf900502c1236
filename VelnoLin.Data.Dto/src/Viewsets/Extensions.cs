namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// Conversions of the viewset rectangles into the WPF geometry the layouts work with.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The same rectangle as a WPF rectangle; a missing rectangle becomes Rect.Empty.
        /// Negative sizes are not valid WPF sizes and are taken as zero.
        /// </summary>
        public static System.Windows.Rect ToWpfRect(this Rect rect)
        {
            if (rect == null)
            {
                return System.Windows.Rect.Empty;
            }

            return new System.Windows.Rect(rect.X, rect.Y, System.Math.Max(0, rect.Width), System.Math.Max(0, rect.Height));
        }
    }
}
