/*
 * Turns a server provisioning ErrorDescriptor into user-facing text. ComponentCode selects one of
 * six helpers: 0 for the response, -100 for prerequisites retrieval, -101 for media share
 * validation, -102 for media share population, -104 for media share handling, and 1 for the server
 * provisioning model. Each helper maps ErrorCode to a resource string. Unknown component codes
 * return a fixed English "Unexpected component code" message, and unlisted error codes return text
 * naming both numbers.
 */
using VelnoLin.Services.Core;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Controllers
{
    /// <summary>
    /// MessageResolver that handles server provisioning error codes.
    /// </summary>
    public class ServerProvisioningMessageResolver : IMessageResolver
    {
        public string ResolveUserMessageFrom(ErrorDescriptor errorDescriptor)
        {
            // There is no default case, so any component code not listed here, such as -103, drops
            // to the message after the switch.
            switch (errorDescriptor.ComponentCode)
            {
                case 0:
                    return ResolveResponseMessage(errorDescriptor.ErrorCode);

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
            }

            return $"Unexpected component code '{errorDescriptor.ComponentCode}'.";
        }

        private string ResolveResponseMessage(int errorCode)
        {
            // Error code 0 yields an empty string; any other value is reported as unexpected
            // against component 0.
            if (errorCode == 0)
            {
                return string.Empty;
            }

            return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, 0);
        }

        private string ResolveRetrieveServerPrerequisitesStepMessage(int errorCode)
        {
            // Codes 1 to 3, 7 and 100 give the generic cannot-run message, and 4 asks for server
            // setup first. Codes 5 and 6 reuse the DetermineXgFailed and DetermineS4Failed
            // messages that the client resolver returns for 12 and 13.
            switch (errorCode)
            {
                case 1:
                case 2:
                case 3:
                    return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;

                case 4:
                    return Resources.MessageRetrieveServerPrerequisitesRunServerSetupFirst;

                case 5:
                    return Resources.MessageRetrievePrerequisitesDetermineXgFailed;

                case 6:
                    return Resources.MessageRetrievePrerequisitesDetermineS4Failed;

                case 7:
                case 100:
                    return Resources.MessageRetrieveServerPrerequisitesWizardCannotRun;

                default:
                    return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, -100);
            }
        }

        private string ResolveServerProvisioningModelMessage(int errorCode)
        {
            // The numbering differs from the client model helper: here 2 is the unsupported
            // previous version and 3 the missing server record, whereas the client helper uses 2
            // for the migrate message.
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
                    return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, 1);
            }
        }

        private string ResolveMediaShareValidationStepMessage(int errorCode)
        {
            // Cases are listed out of numeric order, but the switch matches by value. For example,
            // error 5 yields StepMediaShareErrorFreeSpaceLow, and 6 and 100 both yield the
            // internal-error message.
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

                case 7:
                    return Resources.StepMediaShareErrorPublicAndSecureMediaSharesMustNotPointToTheSameLocation;

                case 8:
                    return Resources.StepMediaShareErrorPublicMediaShareMustNotContainSecurityRelevantData;

                case 9:
                    return Resources.StepMediaShareErrorExistingSecureMediaShareHasMissingMandatoryData;

                case 100:
                    return Resources.StepMediaShareErrorInternalError;

                default:
                    return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, -101);
            }
        }

        private static string ResolvePopulateMediaShareStepMessage(int errorCode)
        {
            // Only codes 1 to 3 are mapped: 1 asks for a reboot, and 2 and 3 report an invalid
            // LanmanServer parameter. For example, 4 returns "Unexpected error code '4' in
            // component '-102'."
            switch (errorCode)
            {
                case 1:
                    return Resources.MessageRebootRequired;

                case 2:
                case 3:
                    return Resources.MessageLanmanServerParameterInvalid;

                default:
                    return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, -102);
            }
        }

        private static string ResolveMediaShareMessage(int errorCode)
        {
            // Codes 1 and 100 give the internal-error message, and 5 and 6 both give the
            // share-name-not-specified message. Code 8 gives the same not-specified message that
            // validation code 1 returns.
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
                    return string.Format("Unexpected error code '{0}' in component '{1}'.", errorCode, -104);
            }
        }
    }
}
