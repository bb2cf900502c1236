namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// The jaw region a scan (mesh) shows.
    /// </summary>
    public enum ScanRegion
    {
        BuccalScan,
        LowerJaw,
        Unknown,
        UpperJaw
    }
}
