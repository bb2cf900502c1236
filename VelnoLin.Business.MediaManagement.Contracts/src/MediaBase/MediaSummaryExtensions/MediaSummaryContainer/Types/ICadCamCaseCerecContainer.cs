
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a CAD/CAM case created by CEREC.
    /// </summary>
    public interface ICadCamCaseCerecContainer : ICadCamCaseContainer
    {
    }
}
