namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// How volume data is compressed for transfer from the media service.
    /// </summary>
    public enum CompressionMode
    {
        None = 0,

        /// <summary>Fast: drops unused high bits and runs of zeroes.</summary>
        ShiftEraseZeroes = 1,

        /// <summary>Strong: each slice as a JPEG XR image.</summary>
        MsJpegXr = 2,
    }
}
