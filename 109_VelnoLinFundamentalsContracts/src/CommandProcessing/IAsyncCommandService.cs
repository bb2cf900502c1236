/*
 * Contract for running any command asynchronously, with the command type picked per call by the
 * generic parameter.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Contracts.CommandProcessing
{
    public interface IAsyncCommandService
    {
        Task ExecuteAsync<TCommand>(TCommand command, CancellationToken cancellationToken) where TCommand : ICommand;
    }
}
