namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    /// <summary>
    /// For serialization
    /// </summary>
    public enum SlidaExportOption
    {
        /// <summary>
        /// The first member, PartnerCanReceiveVolume, is the default for new configuration items.
        /// </summary>
        PartnerCanReceiveVolume,

        Sidexis,

        Thumbnail2D
    }
}
