/*
 * Contract with one parameterless call that asks the server to shut down.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Server
{
    public interface IServerShutdownController
    {
        void Shutdown();
    }
}
