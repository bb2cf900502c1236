namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

    /// <summary>
    /// A plugin that lets the user adjust the gray value window of a volume. The result is the
    /// volume with the chosen window set as its effective grayscale adjustment (not yet saved).
    /// </summary>
    public interface IGrayScaleAdjusterCapability : ICapability<IVolumeModel, IVolumeModel>
    {
    }
}
