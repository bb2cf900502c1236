namespace Evvovik.TransferFunctionEditor.Models
{
    /// <summary>
    /// The intensity range of one region of the transfer function, normalised to 0..1: the
    /// plateau from <see cref="LowerIntensity"/> to <see cref="UpperIntensity"/> where the region's
    /// color applies, and the share of the whole range the region takes.
    /// </summary>
    public class RegionIntensities
    {
        public double LowerIntensity { get; set; }

        public double UpperIntensity { get; set; }

        public double RegionWidth { get; set; }
    }
}
