namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// How volume data is compressed for transfer from the media service. The loader still uses
    /// the older names (DontAggregateData, DeflateStream, WmpStreamStreamMemoryCollection); they
    /// stand for the same values.
    /// </summary>
    public enum CompressionMode
    {
        None = 0,

        /// <summary>Fast: drops unused high bits and runs of zeroes.</summary>
        ShiftEraseZeroes = 1,

        /// <summary>Strong: each slice as a JPEG XR image.</summary>
        MsJpegXr = 2,

        DontAggregateData = None,

        DeflateStream = ShiftEraseZeroes,

        WmpStreamStreamMemoryCollection = MsJpegXr,

        NoCompression = None,

        _3D_Volume_Compression_ShiftEraseZeroes = ShiftEraseZeroes,

        _3D_Volume_Compression_WMP = MsJpegXr,
    }
}
