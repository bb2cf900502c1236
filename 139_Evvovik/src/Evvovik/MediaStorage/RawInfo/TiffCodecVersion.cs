namespace Evvovik.MediaStorage.RawInfo
{
    /// <summary>
    ///     Defines the common tiff codec identifiers.
    /// </summary>
    public enum TiffCodecVersion
    {
        /// <summary>
        ///     Evvovik version before 4.1.2
        /// </summary>
        Before4_1_2 = 0,

        /// <summary>
        ///     Evvovik Version 4.1.2
        /// </summary>
        V4_1_2 = 1
    }
}
