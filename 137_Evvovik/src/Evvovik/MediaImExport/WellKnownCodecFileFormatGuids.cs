/*
 * Guid strings that identify codec file formats. There is one for each of four raster image
 * formats and one each for binary and ASCII STL. Because they are const, they are copied into
 * callers at build time.
 */
namespace Evvovik.MediaImExport;

public static class WellKnownCodecFileFormatGuids
{
    public const string Bmp = "8E2411E0-1B5E-4971-AC2D-C4C1E2432F73";
    public const string Png = "81C65DDB-7573-4588-9A1F-277291B98BAC";
    public const string Jpeg = "2668DCCA-D931-4C32-BDE9-03BFE237BBED";
    public const string Tiff = "F6FA8943-4966-42DE-BEDC-CE0C954BDF4C";
    public const string BinaryStl = "0E4EEE25-2618-487C-B07D-908312064C1B";
    public const string AsciiStl = "6705F80F-3DE5-4279-8D0A-2A77BBAB20D2";
}
