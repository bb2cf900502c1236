using VelnoLin.Tools.Base;

namespace Sidexis3G
{
    /// <summary>
    /// Provider for 3G specific application features.
    /// </summary>
    public class SidexisFeatureInfoProvider : IApplicationFeatureInfoProvider
    {
        /// <inheritDoc />
        public bool WantsToSupportVolumeData => System.Environment.Is64BitProcess;
    }
}
