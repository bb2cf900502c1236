/*
 * Supplies the async handler for a given command type, where TCommand must implement ICommand.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

namespace Evvovik.Business.Provisioning.CommandHandlers.Factories
{
    public interface IAsyncCommandHandlerFactory
    {
        IAsyncCommandHandler<TCommand> CreateCommandHandler<TCommand>() where TCommand : ICommand;
    }
}
