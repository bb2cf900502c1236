
namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// CadCamMeshDescriptor values used by the callers.
    /// </summary>
    public enum CadCamMeshDescriptor
    {
        Buccal,
        BuccalScan,
        LowerJaw,
        NoLabel,
        Other,
        PreparationLarge,
        Undefined,
        Unknown,
        Unspecified,
        UpperJaw,
    }
}
