/*
 * Identifier string naming the exposure workspace section, shared as a constant.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class SectionConstants
    {
        public const string ExposureWorkSpace = "UiWorkspaceSelect_Exposure";
    }
}
