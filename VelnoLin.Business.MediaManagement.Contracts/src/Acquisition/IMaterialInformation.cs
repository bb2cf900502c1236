
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The attenuation statistics of one material in a volume.
    /// </summary>
    public interface IMaterialInformation
    {
        string DeveloperReadableName { get; }

        double AttenuationAt50KeV { get; }

        double Mean { get; }

        double Sigma { get; }
    }
}
