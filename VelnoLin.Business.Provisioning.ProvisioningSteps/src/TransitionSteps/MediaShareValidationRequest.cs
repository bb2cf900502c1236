using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// One share to validate: where it lies, the share itself and the free disk space (in GB) it
    /// needs.
    /// </summary>
    public class MediaShareValidationRequestItem
    {
        public MediaShareValidationRequestItem(MediaShareOption mediaShareOption, MediaShare mediaShare, double requiredFreeDiskSpace)
        {
            MediaShareOption = mediaShareOption;
            MediaShare = mediaShare;
            RequiredFreeDiskSpace = requiredFreeDiskSpace;
        }

        public MediaShareOption MediaShareOption { get; }

        public MediaShare MediaShare { get; }

        public double RequiredFreeDiskSpace { get; }
    }

    /// <summary>
    /// Validates the public and the secure media share of the media share page against the folder
    /// rules of the provisioning mode.
    /// </summary>
    public class MediaShareValidationRequest : TransitionRequest
    {
        public MediaShareValidationRequest(
            IStateData stateData,
            WizardStepDescriptor wizardStep,
            MediaShareValidationRequestItem mediaShare,
            MediaShareValidationRequestItem secureMediaShare,
            MediaShareFolderValidationInfo folderValidationInfo)
            : base(stateData, wizardStep)
        {
            MediaShare = mediaShare;
            SecureMediaShare = secureMediaShare;
            FolderValidationInfo = folderValidationInfo;
        }

        public MediaShareValidationRequestItem MediaShare { get; }

        public MediaShareValidationRequestItem SecureMediaShare { get; }

        public MediaShareFolderValidationInfo FolderValidationInfo { get; }
    }

    /// <summary>
    /// The outcome of a media share validation: whether the shares are usable and whether a CEREC
    /// folder was found on them.
    /// </summary>
    public class MediaShareValidationResponseData : TransitionResponseData
    {
        public MediaShareValidationResponseData(ITransitionRequest request)
            : base(request)
        {
        }

        public bool IsValid { get; set; }

        public bool CerecFolderFound { get; set; }
    }
}
