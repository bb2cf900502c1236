namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// What a print preview widget asks the preview (its interaction context) to do.
    /// </summary>
    public enum PrintPreviewAction
    {
        ZoomIn,
        ZoomOut,

        /// <summary>Shows the pages at their real size (100 %).</summary>
        ShowActualSize,

        /// <summary>The name the preview's interaction context uses for <see cref="ShowActualSize"/>.</summary>
        Zoom100 = ShowActualSize,

        /// <summary>Fits one whole page across the preview.</summary>
        ZoomToPageWidth,

        /// <summary>Fits the page width into the preview.</summary>
        ZoomToMaximumPageView
    }
}
