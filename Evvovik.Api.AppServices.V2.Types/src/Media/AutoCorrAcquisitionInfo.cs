namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// The automatic correction the acquisition applied to a raster image.
    /// </summary>
    public class AutoCorrAcquisitionInfo
    {
        /// <summary>The automatic calibration value; null when not recorded.</summary>
        public double? AutoCal { get; set; }
    }
}
