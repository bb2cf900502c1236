using System.Collections.ObjectModel;

namespace Evvovik.Installation.Common.Validators
{
	/// <summary>
	/// Only getters, but Accounts is an ObservableCollection whose items can still change and raise
	/// notifications.
	/// </summary>
	public interface IServerValidation
	{
		/// <summary>
		/// Server To Install.
		/// </summary>
		string ServerName { get; }

		/// <summary>
		/// Account To Add as Administrator.
		/// </summary>
		string NewAdministrator { get; }

		string CurrentUserName { get; }

		/// <summary>
		/// Collection of accounts to add as admins.
		/// </summary>
		ObservableCollection<string> Accounts { get; }

		string SeedUserName { get; }

		string SeedPassword { get; }

		bool UseIntegratedSecurityCredentials { get; }

		int ServerPort { get; }
	}
}
