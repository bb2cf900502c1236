/*
 * Finer acquisition kind with explicit values 0 to 7. Empty and Anything share their values with
 * PrimaryAcquisitionType.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    public enum SecondaryAcquisitionType
    {
        Empty = 0,
        Anything = 1,
        ExtraoralPanorama = 2,
        ExtraoralCeph = 3,
        ExtraoralSagital = 4,
        Intraoral = 5,
        Volume = 6,
        Other = 7
    }
}
