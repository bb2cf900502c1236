/*
 * Delegates the sa-login adjustment for a SQL Server command to a manager, and returns the
 * manager's task directly instead of wrapping the work in StartNew.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;

using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;
using Evvovik.Business.Provisioning.Managers;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class SqlServerSaLoginAdjustmentCommandHandler : IAsyncCommandHandler<SqlServerSaLoginAdjustmentCommand>
	{
		private readonly SqlServerSaLoginAdjustmentManager _loginAdjustmentManager;

		/// <summary>
		/// The logger parameter has no InjectLogger attribute. It is checked for null before the
		/// manager is built, and that one manager instance serves every call on this handler.
		/// </summary>
		public SqlServerSaLoginAdjustmentCommandHandler(ILogger logger)
		{
			_loginAdjustmentManager = new SqlServerSaLoginAdjustmentManager(logger ?? throw new ArgumentNullException(nameof(logger)));
		}

		public Task HandleAsync(SqlServerSaLoginAdjustmentCommand command, CancellationToken cancellationToken)
		{
			return _loginAdjustmentManager.AdjustSqlServerSaLoginIfRequired(command, cancellationToken);
		}
	}
}
