/*
 * Enumeration naming which kind of content a DICOM header describes.
 */
using VelnoLin.Tools;

namespace Evvovik.MediaStorage.RawInfo
{
    public enum DicomHeaderType
    {
        DHT_UNKNOWN, DHT_RASTERIMAGE, DHT_VOLUME, DHT_REPRESENTSVOLUME
    }
}
