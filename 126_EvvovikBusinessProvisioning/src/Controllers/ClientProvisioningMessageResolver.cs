/*
 * Turns a client provisioning ErrorDescriptor into the text shown to the user. ComponentCode 0,
 * -103 or 2 selects a helper that maps ErrorCode to a resource string, and any other component
 * code yields a fixed English "Unexpected component code" message. Several error codes share one
 * resource. Codes a helper does not list fall to a formatted message naming the error and the
 * component; for example, component 2 with error 9 gives "Unexpected error code '9' in component
 * '2'."
 */
using VelnoLin.Services.Core;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Controllers
{
	/// <summary>
	/// MessageResolver that handles client provisioning error codes.
	/// </summary>
	public class ClientProvisioningMessageResolver : IMessageResolver
    {
        public string ResolveUserMessageFrom(ErrorDescriptor errorDescriptor)
        {
            // The switch has no default, so unmatched component codes drop through to the return
            // after it.
            switch (errorDescriptor.ComponentCode)
            {
                case 0:
                    return ResolveResponseMessage(errorDescriptor.ErrorCode);

                case -103:
                    return ResolveRetrieveClientPrerequisitesStepMessage(errorDescriptor.ErrorCode);

	            case 2:
		            return ResolveClientProvisioningModelMessage(errorDescriptor.ErrorCode);
			}

            return $"Unexpected component code '{errorDescriptor.ComponentCode}'.";
        }

        private static string ResolveResponseMessage(int errorCode)
        {
            // Error code 0 in component 0 yields the empty string; any other code gets the
            // unexpected-code text reported against component 0.
            if (errorCode == 0)
            {
                return string.Empty;
            }

            return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, 0);
        }

        private static string ResolveRetrieveClientPrerequisitesStepMessage(int errorCode)
        {
            // Codes 1 to 3, 6, 9, 11 and 100 all map to the generic cannot-run message. Codes 4,
            // 5, 7, 8 and 10 point the user at client setup, server provisioning or the migrate
            // wizard. Codes 12 and 13 give the DetermineXgFailed and DetermineS4Failed messages.
            switch (errorCode)
            {
                case 1:
                case 2:
                case 3:
                    return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;

                case 4:
                    return Resources.MessageRetrieveClientPrerequisitesRunClientSetupFirst;

                case 5:
                    return Resources.MessageRetrieveClientPrerequisitesCompleteServerProvisioningFirst;

                case 6:
                    return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;

                case 7:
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
                    return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, -103);
            }
        }

        private static string ResolveClientProvisioningModelMessage(int errorCode)
        {
	        // Codes 1 and 100 give the generic cannot-run message, while 2 to 5 map in turn to the
	        // migrate, unsupported-previous-version, missing-client-record and
	        // unsupported-database messages.
	        switch (errorCode)
	        {
		        case 1:
			        return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;

				case 2:
					return Resources.MessageRetrieveClientPrerequisitesRunMigrateWizardFirst;

                case 3:
                    return Resources.MessageRetrievePrerequisitesUnsupportedPreviousVersion;

                case 4:
                    return Resources.MessageRetrievePrerequisitesNoClientProvisioningRecord;

                case 5:
                    return Resources.MessageRetrievePrerequisitesUnsupportedDatabaseSystem;

		        case 100:
			        return Resources.MessageRetrieveClientPrerequisitesWizardCannotRun;

		        default:
			        return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, 2);
	        }
        }
	}
}
