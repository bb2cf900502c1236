namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// How volume voxel data is compressed on its way from the volume service to the client.
    /// The <c>_3D_Volume_Compression_*</c> names are the configuration's names for the same modes.
    /// </summary>
    public enum CompressionMode
    {
        None = 0,
        NoCompression = None,
        ShiftEraseZeroes = 1,
        _3D_Volume_Compression_ShiftEraseZeroes = ShiftEraseZeroes,
        MsJpegXr = 2,
        _3D_Volume_Compression_WMP = MsJpegXr
    }
}
