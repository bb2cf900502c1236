/*
 * Versionable startup configuration with one flag. The constructor sets InitializePlanningApiV5 to
 * true, so a new instance has it enabled until a caller clears it.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup
{
    using VelnoLin.Business.Model.Contracts.Configuration;

    public class SidexisStartupConfiguration : IVersionableConfiguration
    {
        public SidexisStartupConfiguration()
        {
            InitializePlanningApiV5 = true;
        }

        public string TypeIdentifier => "SidexisStartupConfiguration";

        public bool InitializePlanningApiV5 { get; set; }
    }
}
