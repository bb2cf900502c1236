using Evvovik.Sidexis.Business.Common.Contracts.Sidiin;

namespace Evvovik.Sidexis.Business.Common.Sidiin
{

    /// <summary>
    /// Provider for information about the applications context.
    /// Usualy used for differentiating between a Evvovik application
    /// and a 3rd-Party Sidiin application
    /// </summary>
    public class SidexisApplicationContext : IApplicationContext
    {
        /// <summary>
        /// Returns true, if the current application context has the Sidiin profile
        /// </summary>
        public bool IsSidiinApplicationContext => false;
    }
}
