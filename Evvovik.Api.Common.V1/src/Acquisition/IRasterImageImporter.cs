namespace Evvovik.Api.Common.V1.Acquisition
{
    /// <summary>
    /// Imports raster images for add-ons of the first API version; the second version's importer serves it.
    /// </summary>
    public interface IRasterImageImporter : Evvovik.Api.Common.V2.Acquisition.IRasterImageImporter
    {
    }
}
