namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public enum ReportLayoutFormats
    {
        Auto,
        /// <summary>
        /// Portrait and Landscape set rotation only, while Auto picks by aspect ratio.
        /// </summary>
        Portrait,  //this ones is in disharmony with the above. It doesn't align the layout on aspectratio but on rotation here.
        Landscape,

        /// <summary>
        /// The layout a variable page orientation gets: the one Auto picks by aspect ratio.
        /// </summary>
        Default = Auto
    }

    public enum ScalingMode
    {
        /// <summary>
        /// Scale to available space
        /// </summary>
        BestFit,
        /// <summary>
        /// Scale to physical dimensions
        /// </summary>
        Physical
    }
}
