namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Holds the default configuration for a floating window if no specific configuration by the opening file has been set
    /// </summary>
    public class DefaultFloatingWindowConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultFloatingWindowConfiguration" /> class.
        /// </summary>
        /// <param name="isWindowResizeable">If set to true the window of the floatable file is resizeable</param>
        /// <param name="height">The floatable file will be opened with this height when switch to floatable for the first time.</param>
        /// <param name="width">The floatable file will be opened with this width when switch to floatable for the first time.</param>
        /// <param name="floatingMinHeight">Minimal height that the floatable file can have.</param>
        /// <param name="floatingMinWidth">Minimal width that the floatable file can have.</param>
        /// <param name="floatingMaxHeight">Maximal height that the floatable file can have.</param>
        /// <param name="floatingMaxWidth">Maximal width that the floatable file can have.</param>
        /// <returns>An instance of the <see cref="DefaultFloatingWindowConfiguration"/> class.</returns>
        public DefaultFloatingWindowConfiguration(bool isWindowResizeable = true, int height = 600, int width = 300, int floatingMinHeight = 200, int floatingMinWidth = 200, int floatingMaxHeight = 2000, int floatingMaxWidth = 1400)
        {
            // No value is checked, so a minimum above the maximum or a start size outside the
            // range is kept as given.
            IsWindowResizeable = isWindowResizeable;
            Height = height;
            // By default the start size is 300 wide by 600 high, within the 200 to 1400 wide and
            // 200 to 2000 high limits.
            Width = width;
            FloatingMinHeight = floatingMinHeight;
            FloatingMinWidth = floatingMinWidth;
            FloatingMaxHeight = floatingMaxHeight;
            FloatingMaxWidth = floatingMaxWidth;
        }

        public bool IsWindowResizeable { get; private set; }

        public int Height { get; private set; }

        public int Width { get; private set; }

        public int FloatingMinHeight { get; private set; }

        public int FloatingMinWidth { get; private set; }

        public int FloatingMaxHeight { get; private set; }

        public int FloatingMaxWidth { get; private set; }
    }
}
