/*
 * Exposes the shell's exposure tools section key through the API interface.
 */
namespace Evvovik.Api.Common.V2.Internal.ToolsArea
{
    class SystemToolsSections : Evvovik.Api.Common.V2.ToolsArea.ISystemToolsSections
    {
        public System.Guid ExposureToolsSectionKey => Evvovik.Sidexis.Business.Common.Contracts.ToolsArea.SystemToolsSections.ExposureToolsSectionKey;
    }
}
