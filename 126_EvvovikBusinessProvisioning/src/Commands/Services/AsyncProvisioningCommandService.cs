/*
 * Executes a command by asking the factory for a handler for TCommand and awaiting its HandleAsync
 * with the given cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.CommandHandlers.Factories;

namespace Evvovik.Business.Provisioning.Commands.Services
{
    public class AsyncProvisioningCommandService : IAsyncCommandService
    {
        private readonly IAsyncCommandHandlerFactory _asyncCommandHandlerFactory;

        public AsyncProvisioningCommandService(IAsyncCommandHandlerFactory asyncCommandHandlerFactory)
        {
            _asyncCommandHandlerFactory = asyncCommandHandlerFactory
                                          ?? throw new ArgumentNullException(nameof(asyncCommandHandlerFactory));
        }

        /// <summary>
        /// The handler is requested by the compile-time TCommand, not by the runtime type, so a
        /// command typed as ICommand requests a handler for ICommand. ConfigureAwait(false) avoids
        /// resuming on the caller's context.
        /// </summary>
        public async Task ExecuteAsync<TCommand>(TCommand command, CancellationToken cancellationToken) where TCommand : ICommand
        {
            await _asyncCommandHandlerFactory.CreateCommandHandler<TCommand>().HandleAsync(command, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
