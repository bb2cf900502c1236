namespace VelnoLin.Tools.Base
{
    /// <summary>
    /// Tells which optional features the running application supports.
    /// </summary>
    public interface IApplicationFeatureInfoProvider
    {
        /// <summary>
        /// Whether the application supports volume (3D) data.
        /// </summary>
        bool WantsToSupportVolumeData { get; }
    }
}
