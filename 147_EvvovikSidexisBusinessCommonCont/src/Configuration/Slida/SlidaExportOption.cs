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

        Thumbnail2D,

        /// <summary>
        /// The classic partner setting ReceiveVolume=1: volumes go to the partner's database.
        /// </summary>
        DataBase,

        /// <summary>
        /// The classic partner setting ReceiveVolume=2: volumes go out by DICOM C-STORE.
        /// </summary>
        DicomC,

        /// <summary>
        /// The partner receives no volumes.
        /// </summary>
        None
    }
}
