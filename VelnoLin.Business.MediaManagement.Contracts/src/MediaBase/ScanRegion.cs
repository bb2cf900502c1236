
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// ScanRegion values used by the callers.
    /// </summary>
    public enum ScanRegion
    {
        BuccalScan,
        LowerJaw,
        Unknown,
        UpperJaw,
    }
}
