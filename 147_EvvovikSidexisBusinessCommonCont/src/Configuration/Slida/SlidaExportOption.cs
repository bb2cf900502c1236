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
        None,

        /// <summary>
        /// No classic setting could be read (the options manager's migration of the SLIDA partners).
        /// </summary>
        Undefined,

        /// <summary>
        /// The classic partner setting ReceiveVolume=0, as the options manager names it.
        /// </summary>
        Manual,

        /// <summary>
        /// The classic partner setting ReceiveVolume=1, as the options manager names it.
        /// </summary>
        Automatic,

        /// <summary>
        /// The classic partner setting ReceiveVolume=2, as the options manager names it.
        /// </summary>
        EventLog
    }
}
