/*
 * Versionable configuration that stores one media descriptor logical name, which is null until
 * set.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    using VelnoLin.Business.Model.Contracts.Configuration;

    public class LastUsedProgramConfiguration : IVersionableConfiguration
    {
        public string MediaDescriptorLogicalName { get; set; }

        public string TypeIdentifier => "LastUsedProgramConfiguration";
    }
}
