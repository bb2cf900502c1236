/*
 * Top-level acquisition kind with explicit values; Empty is zero.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    public enum PrimaryAcquisitionType
    {
        Empty = 0,
        Anything = 1,
        XRay = 2,
        Other = 3
    }
}
