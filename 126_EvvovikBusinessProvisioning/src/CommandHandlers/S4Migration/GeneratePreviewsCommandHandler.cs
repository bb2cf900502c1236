/*
 * Starts the preview generator with the command's preview settings on a background task, and logs
 * and rethrows any failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;

using Evvovik.Business.Provisioning.Commands.S4Migration;
using Evvovik.Data.Migration.Operations;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.S4Migration
{
	public class GeneratePreviewsCommandHandler : IAsyncCommandHandler<GeneratePreviewsCommand>
	{
		private readonly ILogger _logger;

		public GeneratePreviewsCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			GeneratePreviewsCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				try
				{
					// When ShoudGeneratePreviews is false, the task completes at once without
					// doing anything.
					if (command.ShoudGeneratePreviews)
					{
						S4MigrationGeneratePreviews.Execute(command.PreviewSettings, cancellationToken);
					}
				}
				catch (Exception ex)
				{
					_logger.Error("Can't start preview generator.", ex);
					throw;
				}
			}, cancellationToken);
		}
	}
}
