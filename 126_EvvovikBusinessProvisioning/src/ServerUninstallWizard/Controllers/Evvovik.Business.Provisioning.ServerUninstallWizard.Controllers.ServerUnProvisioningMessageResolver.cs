/*
 * Turns an error descriptor from the server uninstall flow into a message for the user. The
 * component code selects one of six private lookups: prerequisites, media share validation, media
 * share population, media share, the provisioning model and the plain response. Each lookup maps
 * the error code to a localized resource string. Codes a lookup does not know produce a formatted
 * English fallback that names the code and the component. Unknown component codes get their own
 * fallback. Several error codes deliberately share one resource message, so the message text alone
 * does not identify the code.
 */
using VelnoLin.Services.Core;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.ServerUninstallWizard.Controllers
{
	public class ServerUnProvisioningMessageResolver : IMessageResolver
	{
		public string ResolveUserMessageFrom(ErrorDescriptor errorDescriptor)
		{
			// Only -100, -101, -102, -104, 1 and 0 are routed. A client component such as -103
			// gives "Unexpected component code '-103'."
			switch (errorDescriptor.ComponentCode)
			{
				case -100:
					return ResolveRetrieveServerPrerequisitesStepMessage(errorDescriptor.ErrorCode);
				case -101:
					return ResolveMediaShareValidationStepMessage(errorDescriptor.ErrorCode);
				case -102:
					return ResolvePopulateMediaShareStepMessage(errorDescriptor.ErrorCode);
				case -104:
					return ResolveMediaShareMessage(errorDescriptor.ErrorCode);
				case 1:
					return ResolveServerProvisioningModelMessage(errorDescriptor.ErrorCode);
				case 0:
					return ResolveResponseMessage(errorDescriptor.ErrorCode);
				default:
					return string.Format(
						"Unexpected component code '{0}'.",
						errorDescriptor.ComponentCode);
			}
		}

		/// <summary>
		/// Error code 0 gives an empty string. Any other code is reported as unexpected in
		/// component 0; for example, 8 gives "Unexpected error code '8' in component '0'."
		/// </summary>
		private string ResolveResponseMessage(int errorCode)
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

		private string ResolveRetrieveServerPrerequisitesStepMessage(int errorCode)
		{
			// Codes 1, 2, 3, 7 and 100 all give the cannot-run message. Code 4 asks for server
			// setup, and 5 and 6 report failed determinations. Anything else names component -100.
			switch (errorCode)
			{
				case 1:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				case 2:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				case 3:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				case 4:
					return Resources.MessageRetrieveServerPrerequisitesRunServerSetupFirst;
				case 5:
					return Resources.MessageRetrievePrerequisitesDetermineXgFailed;
				case 6:
					return Resources.MessageRetrievePrerequisitesDetermineS4Failed;
				case 7:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				case 100:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				default:
					return string.Format(
						"Unexpected error code '{0}' in component '{1}'.",
						errorCode,
						-100);
			}
		}

		private string ResolveServerProvisioningModelMessage(int errorCode)
		{
			// Codes 1 and 100 share the cannot-run message. Codes 2, 3 and 4 report an unsupported
			// previous version, a missing provisioning record and an unsupported database system.
			// Other codes name component 1.
			switch (errorCode)
			{
				case 1:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				case 2:
					return Resources.MessageRetrievePrerequisitesUnsupportedPreviousVersion;
				case 3:
					return Resources.MessageRetrievePrerequisitesNoServerProvisioningRecord;
				case 4:
					return Resources.MessageRetrievePrerequisitesUnsupportedDatabaseSystem;
				case 100:
					return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;
				default:
					return string.Format(
						"Unexpected error code '{0}' in component '{1}'.",
						errorCode,
						1);
			}
		}

		private string ResolveMediaShareValidationStepMessage(int errorCode)
		{
			// The case labels are not in numeric order; matching is by value, so reordering them
			// changes nothing. Codes 6 and 100 both map to the internal-error message.
			switch (errorCode)
			{
				case 4:
					return Resources.StepMediaShareErrorGetFreeSpaceFailed;
				case 5:
					return Resources.StepMediaShareErrorFreeSpaceLow;
				case 2:
					return Resources.StepMediaShareErrorNotAccessible;
				case 3:
					return Resources.StepMediaShareErrorNotFixedDrive;
				case 1:
					return Resources.StepMediaShareErrorNotSpecified;
				case 6:
					return Resources.StepMediaShareErrorInternalError;
				case 100:
					return Resources.StepMediaShareErrorInternalError;
				default:
					return string.Format(
						"Unexpected error code '{0}' in component '{1}'.",
						errorCode,
						-101);
			}
		}

		private static string ResolvePopulateMediaShareStepMessage(int errorCode)
		{
			switch (errorCode)
			{
				// Code 1 asks for a reboot. Codes 2 and 3 fall into one shared block, so both
				// report an invalid LanmanServer parameter.
				case 1:
				{
					return Resources.MessageRebootRequired;
				}
				case 2:
				case 3:
				{
					return Resources.MessageLanmanServerParameterInvalid;
				}
				default:
				{
					// The hole {-102} is a constant, so every unknown code here names component
					// -102.
					return $"Unexpected error code '{errorCode}' in component '{-102}'.";
				}
			}
		}

		private static string ResolveMediaShareMessage(int errorCode)
		{
			// Codes 1 and 100 both give internal error, and 5 and 6 both give share name not
			// specified. An unknown code such as 9 yields "Unexpected error code '9' in component
			// '-104'."
			switch (errorCode)
			{
				case 1:
					return Resources.StepMediaShareErrorInternalError;
				case 2:
					return Resources.StepMediaShareErrorCannotResolveLocalPathFromUncPath;
				case 3:
					return Resources.StepMediaShareErrorRemoteServerNameIsInvalid;
				case 4:
					return Resources.StepMediaShareErrorRemoteServerNotSpecified;
				case 5:
					return Resources.StepMediaShareErrorShareNameNotSpecified;
				case 6:
					return Resources.StepMediaShareErrorShareNameNotSpecified;
				case 7:
					return Resources.StepMediaShareErrorLocalPathIsRelative;
				case 8:
					return Resources.StepMediaShareErrorNotSpecified;
				case 100:
					return Resources.StepMediaShareErrorInternalError;
				default:
					return $"Unexpected error code '{errorCode}' in component '{-104}'.";
			}
		}
	}
}
