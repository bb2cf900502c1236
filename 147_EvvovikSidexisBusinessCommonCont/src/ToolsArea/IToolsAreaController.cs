/*
 * Contract with one parameterless call that closes the tools area.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.ToolsArea
{
    public interface IToolsAreaController
    {
        void Close();
    }
}
