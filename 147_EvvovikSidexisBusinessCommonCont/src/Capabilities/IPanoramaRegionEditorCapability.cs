namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Tools.Types;

    /// <summary>
    /// A panorama region editor represents a plugin offering the ability for the clinic to adjust panorama regions in panorama image
    /// </summary>
    public interface IPanoramaRegionEditorCapability : ICapability<IVolumeModel, IVolumeModel>
    {
        /// <summary>
        /// Stops a render that is in progress, so call it before Shutdown.
        /// </summary>
        void CancelAsynchronousRendering();
        void Shutdown();
    }
}
