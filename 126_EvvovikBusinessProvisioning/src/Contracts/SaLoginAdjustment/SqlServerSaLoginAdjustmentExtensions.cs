/*
 * Validation and lookup helpers for an sa login adjustment command. One helper checks the
 * command's inputs, and the other picks the candidate whose source is EnteredSysAdminCredentials.
 */
using System.Linq;

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;


namespace Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment
{
	public static class SqlServerSaLoginAdjustmentExtensions
	{
		public static void Assert(this ISqlServerSaLoginAdjustment command)
		{
			Assertion.NotNull(command, nameof(command));
			// Any() throws if the candidate collection itself is null, instead of failing the
			// assertion.
			Assertion.IsTrue(command.DatabaseDescriptorCandidates.Any(),
				nameof(command.DatabaseDescriptorCandidates));
			Assertion.NotNullOrWhiteSpace(command.NewSysAdminPassword, nameof(command.NewSysAdminPassword));
		}

		public static DatabaseDescriptorInfo GetEnteredDatabaseDescriptorInfo(this ISqlServerSaLoginAdjustment command)
		{
			// Takes the first match when several candidates share that source; when none match, it
			// throws ArgumentException naming the missing source.
			return command.DatabaseDescriptorCandidates.FirstOrDefault(info => info.SourceInfo == DatabaseDescriptorSource.EnteredSysAdminCredentials)
			       ?? throw new System.ArgumentException($"{nameof(command.DatabaseDescriptorCandidates)} do not contain a {nameof(DatabaseDescriptor)} of Source='{System.Enum.GetName(typeof(DatabaseDescriptorSource), DatabaseDescriptorSource.EnteredSysAdminCredentials)}'");
		}
	}
}
