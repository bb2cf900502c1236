/*
 * Turns an error descriptor from the client uninstall flow into a message for the user. The
 * component code picks one of three private lookups, and that lookup turns the error code into a
 * localized resource string. Several error codes share one resource message. Unknown component or
 * error codes return a formatted English fallback that names the code and the component; nothing
 * throws.
 */
using VelnoLin.Services.Core;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.ClientUninstallWizard.Controllers
{
	public class ClientUnProvisioningMessageResolver : IMessageResolver
	{
		public string ResolveUserMessageFrom(ErrorDescriptor errorDescriptor)
		{
			// Component -103 goes to the prerequisite lookup, 2 to the model lookup and 0 to the
			// plain response lookup. Any other code falls through, so ComponentCode 7 yields
			// "Unexpected component code '7'."
			switch (errorDescriptor.ComponentCode)
			{
				case -103:
					return ResolveRetrieveClientPrerequisitesStepMessage(errorDescriptor.ErrorCode);
				case 2:
					return ResolveClientProvisioningModelMessage(errorDescriptor.ErrorCode);
				case 0:
					return ResolveResponseMessage(errorDescriptor.ErrorCode);
				default:
					return string.Format(
						"Unexpected component code '{0}'.",
						errorDescriptor.ComponentCode);
			}
		}

		/// <summary>
		/// Error code 0 gives an empty string. Any other code gets the generic text with component
		/// 0, so 5 becomes "Unexpected error code '5' in component '0'."
		/// </summary>
		private static string ResolveResponseMessage(int errorCode)
		{
			if (errorCode == 0)
			{
				return string.Empty; // should not occur since only called if error code indicates an error
			}

			return string.Format(
				"Unexpected error code '{0}' in component '{1}'.", 
				errorCode, 
				0);
		}

		private static string ResolveRetrieveClientPrerequisitesStepMessage(int errorCode)
		{
			// Codes 1, 2, 3, 6, 9, 11 and 100 all share the cannot-run message, and 5, 7 and 8
			// share the server-provisioning-first message. An unlisted code such as 42 gets the
			// fallback naming component -103.
			switch (errorCode)
			{
				case 1:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				case 2:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				case 3:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				case 4:
					return Resources.MessageRetrieveClientPrerequisitesRunClientSetupFirst;
				case 5:
					return Resources.MessageRetrieveClientPrerequisitesCompleteServerProvisioningFirst;
				case 6:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				case 7:
					return Resources.MessageRetrieveClientPrerequisitesCompleteServerProvisioningFirst;
				case 8:
					return Resources.MessageRetrieveClientPrerequisitesCompleteServerProvisioningFirst;
				case 9:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				case 10:
					return Resources.MessageRetrieveClientPrerequisitesRunMigrateWizardFirst;
				case 11:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				case 12:
					return Resources.MessageRetrievePrerequisitesDetermineXgFailed;
				case 13:
					return Resources.MessageRetrievePrerequisitesDetermineS4Failed;
				case 100:
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				default:
				{
					return string.Format(
						"Unexpected error code '{0}' in component '{1}'.",
						errorCode,
						-103);
				}
			}
		}

		private static string ResolveClientProvisioningModelMessage(int errorCode)
		{
			switch (errorCode)
			{
				case 1:
				{
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				}
				case 2:
				{
					return Resources.MessageRetrieveClientPrerequisitesRunMigrateWizardFirst;
				}
				case 3:
				{
					return Resources.MessageRetrievePrerequisitesUnsupportedPreviousVersion;
				}
				case 4:
				{
					return Resources.MessageRetrievePrerequisitesNoClientProvisioningRecord;
				}
				case 5:
				{
					return Resources.MessageRetrievePrerequisitesUnsupportedDatabaseSystem;
				}
				case 100:
				{
					return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;
				}
				default:
				{
					// The hole {2} is a constant, so every unknown code here names component 2;
					// for example, 9 gives "Unexpected error code '9' in component '2'."
					return $"Unexpected error code '{errorCode}' in component '{2}'.";
				}
			}
		}
	}
}
