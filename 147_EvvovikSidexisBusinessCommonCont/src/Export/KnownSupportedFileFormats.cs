/*
 * File extension constants, each including its leading dot.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public static class KnownSupportedFileFormats
    {
        public const string Volume = ".vol";
        public const string Tiff = ".tif";
    }
}
