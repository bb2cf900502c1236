/*
 * Contract for handling one command type asynchronously; contravariance lets a handler of a base
 * command accept derived commands.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Contracts.CommandProcessing
{
    public interface IAsyncCommandHandler<in TCommand> where TCommand : ICommand
    {
        Task HandleAsync(TCommand command, CancellationToken cancellationToken);
    }
}
