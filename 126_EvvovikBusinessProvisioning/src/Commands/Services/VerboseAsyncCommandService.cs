/*
 * Decorates another command service with logging. It times each execution, logs any exception and
 * rethrows it, and always logs the elapsed milliseconds.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.Commands.Services
{
    public class VerboseAsyncCommandService : IAsyncCommandService
    {
        private readonly IAsyncCommandService _commandService;
        private readonly ILogger _logger;

        public VerboseAsyncCommandService(ILogger logger, IAsyncCommandService commandService)
        {
            _logger = logger;
            _commandService = commandService;
        }

        public async Task ExecuteAsync<TCommand>(TCommand command, CancellationToken cancellationToken) where TCommand : ICommand
        {
            var sw = Stopwatch.StartNew();
            try
            {
                await _commandService.ExecuteAsync(command, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToLogMessage());
                // throw; keeps the original stack trace. Cancellation exceptions are also caught
                // here and logged as errors.
                throw;
            }
            finally 
            {
                // Runs on success and on failure alike, so a failed command logs its error before
                // its timing line. The logged name is TCommand's, not the runtime type's.
                sw.Stop();
                _logger.Info($"Execution of Command {typeof(TCommand).Name} took '{sw.ElapsedMilliseconds} ms'");
            }
        }
    }
}
