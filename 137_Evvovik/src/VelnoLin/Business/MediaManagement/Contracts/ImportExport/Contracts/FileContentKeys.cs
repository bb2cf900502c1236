/*
 * String prefixes for file content keys, each ending in an underscore. The class is internal, so
 * only code in this assembly can use these keys.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;

internal static class FileContentKeys
{
    public const string DESCRIPTOR_ICON_PREFIX = "DESCRIPTOR_ICON_";
    public const string PATIENT_IMAGE_PREFIX = "PATIENT_IMAGE_";
    public const string CHUNK_PREFIX = "CHUNK_";
    public const string EXTENSION_MEDIA_PREFIX = "EXTENSION_MEDIA_";
    public const string EXTENSION_PREVIEW_PREFIX = "EXTENSION_PREVIEW_";
    public const string UNFILTERED_RASTER_IMAGE_PREFIX = "UNFILTERED_RASTER_IMAGE_";
}
