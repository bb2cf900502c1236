namespace VelnoLin.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the shared basic strings of BasicResources.resx.
    /// </summary>
    public class BasicResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal BasicResources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("VelnoLin.Resources.Properties.BasicResources", typeof(BasicResources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AutoUpdateError
        {
            get { return ResourceManager.GetString("AutoUpdateError", resourceCulture); }
        }

        public static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        public static string ConfigurationNotValid
        {
            get { return ResourceManager.GetString("ConfigurationNotValid", resourceCulture); }
        }

        public static string ConfirmNoRestoreDueToInvalidWorkspaces
        {
            get { return ResourceManager.GetString("ConfirmNoRestoreDueToInvalidWorkspaces", resourceCulture); }
        }

        public static string ConfirmPartialRestoreDueToDeletedMedia
        {
            get { return ResourceManager.GetString("ConfirmPartialRestoreDueToDeletedMedia", resourceCulture); }
        }

        public static string ConfirmPartialRestoreDueToErrors
        {
            get { return ResourceManager.GetString("ConfirmPartialRestoreDueToErrors", resourceCulture); }
        }

        public static string ConfirmPartialRestoreDueToExcludedMedia
        {
            get { return ResourceManager.GetString("ConfirmPartialRestoreDueToExcludedMedia", resourceCulture); }
        }

        public static string ConfirmPartialRestoreDueToInsufficientMemory
        {
            get { return ResourceManager.GetString("ConfirmPartialRestoreDueToInsufficientMemory", resourceCulture); }
        }

        public static string NotEnoughMemoryToOpenMedia
        {
            get { return ResourceManager.GetString("NotEnoughMemoryToOpenMedia", resourceCulture); }
        }

        public static string ConfirmPartialRestoreDueToMovedMedia
        {
            get { return ResourceManager.GetString("ConfirmPartialRestoreDueToMovedMedia", resourceCulture); }
        }

        public static string ConfirmPartialRestoreDueToNoLockAcquired
        {
            get { return ResourceManager.GetString("ConfirmPartialRestoreDueToNoLockAcquired", resourceCulture); }
        }

        public static string CouldNotAddMediaToWorkspace
        {
            get { return ResourceManager.GetString("CouldNotAddMediaToWorkspace", resourceCulture); }
        }

        public static string Delete
        {
            get { return ResourceManager.GetString("Delete", resourceCulture); }
        }

        public static string DeleteManyMediaPermanentDescription
        {
            get { return ResourceManager.GetString("DeleteManyMediaPermanentDescription", resourceCulture); }
        }

        public static string DeleteManyMediaQuestion
        {
            get { return ResourceManager.GetString("DeleteManyMediaQuestion", resourceCulture); }
        }

        public static string DeleteMediaPermanentDescription
        {
            get { return ResourceManager.GetString("DeleteMediaPermanentDescription", resourceCulture); }
        }

        public static string DeleteMediaPermanentTitle
        {
            get { return ResourceManager.GetString("DeleteMediaPermanentTitle", resourceCulture); }
        }

        public static string DeleteMediaQuestion
        {
            get { return ResourceManager.GetString("DeleteMediaQuestion", resourceCulture); }
        }

        public static string DeletePatientPermanentDescription
        {
            get { return ResourceManager.GetString("DeletePatientPermanentDescription", resourceCulture); }
        }

        public static string DeletePatientPermanentDescriptionWoBirthDate
        {
            get { return ResourceManager.GetString("DeletePatientPermanentDescriptionWoBirthDate", resourceCulture); }
        }

        public static string DeletePatientPermanentDescriptionWoCardId
        {
            get { return ResourceManager.GetString("DeletePatientPermanentDescriptionWoCardId", resourceCulture); }
        }

        public static string DeletePatientPermanentTitle
        {
            get { return ResourceManager.GetString("DeletePatientPermanentTitle", resourceCulture); }
        }

        public static string DeletePatientQuestion
        {
            get { return ResourceManager.GetString("DeletePatientQuestion", resourceCulture); }
        }

        public static string DeletePatientRemainingMediaWarning
        {
            get { return ResourceManager.GetString("DeletePatientRemainingMediaWarning", resourceCulture); }
        }

        public static string DeletePatientRemainingMediumWarning
        {
            get { return ResourceManager.GetString("DeletePatientRemainingMediumWarning", resourceCulture); }
        }

        public static string Edit
        {
            get { return ResourceManager.GetString("Edit", resourceCulture); }
        }

        public static string FormatNotSupported
        {
            get { return ResourceManager.GetString("FormatNotSupported", resourceCulture); }
        }

        public static string FrameAdjustModeCommand
        {
            get { return ResourceManager.GetString("FrameAdjustModeCommand", resourceCulture); }
        }

        public static string FrameAdjustModeCommandTooltip
        {
            get { return ResourceManager.GetString("FrameAdjustModeCommandTooltip", resourceCulture); }
        }

        public static string FrameMirroringCommandHorizontal
        {
            get { return ResourceManager.GetString("FrameMirroringCommandHorizontal", resourceCulture); }
        }

        public static string FrameMirroringCommandHorizontalDisabledTooltip
        {
            get { return ResourceManager.GetString("FrameMirroringCommandHorizontalDisabledTooltip", resourceCulture); }
        }

        public static string FrameMirroringCommandHorizontalTooltip
        {
            get { return ResourceManager.GetString("FrameMirroringCommandHorizontalTooltip", resourceCulture); }
        }

        public static string FrameMirroringCommandVertical
        {
            get { return ResourceManager.GetString("FrameMirroringCommandVertical", resourceCulture); }
        }

        public static string FrameMirroringCommandVerticalDisabledTooltip
        {
            get { return ResourceManager.GetString("FrameMirroringCommandVerticalDisabledTooltip", resourceCulture); }
        }

        public static string FrameMirroringCommandVerticalTooltip
        {
            get { return ResourceManager.GetString("FrameMirroringCommandVerticalTooltip", resourceCulture); }
        }

        public static string FrameResetAdjustmentCommand
        {
            get { return ResourceManager.GetString("FrameResetAdjustmentCommand", resourceCulture); }
        }

        public static string FrameResetAdjustmentCommandTooltip
        {
            get { return ResourceManager.GetString("FrameResetAdjustmentCommandTooltip", resourceCulture); }
        }

        public static string FrameRotateCommandCCW90
        {
            get { return ResourceManager.GetString("FrameRotateCommandCCW90", resourceCulture); }
        }

        public static string FrameRotateCommandCCW90DisabledTooltip
        {
            get { return ResourceManager.GetString("FrameRotateCommandCCW90DisabledTooltip", resourceCulture); }
        }

        public static string FrameRotateCommandCCW90Tooltip
        {
            get { return ResourceManager.GetString("FrameRotateCommandCCW90Tooltip", resourceCulture); }
        }

        public static string FrameRotateCommandCW90
        {
            get { return ResourceManager.GetString("FrameRotateCommandCW90", resourceCulture); }
        }

        public static string FrameRotateCommandCW90DisabledTooltip
        {
            get { return ResourceManager.GetString("FrameRotateCommandCW90DisabledTooltip", resourceCulture); }
        }

        public static string FrameRotateCommandCW90Tooltip
        {
            get { return ResourceManager.GetString("FrameRotateCommandCW90Tooltip", resourceCulture); }
        }

        public static string FrameRotationAndMirroring
        {
            get { return ResourceManager.GetString("FrameRotationAndMirroring", resourceCulture); }
        }

        public static string FrameRotationAndMirroringDisabledTooltip
        {
            get { return ResourceManager.GetString("FrameRotationAndMirroringDisabledTooltip", resourceCulture); }
        }

        public static string FrameRotationAndMirroringTooltip
        {
            get { return ResourceManager.GetString("FrameRotationAndMirroringTooltip", resourceCulture); }
        }

        public static string GeneralSettings
        {
            get { return ResourceManager.GetString("GeneralSettings", resourceCulture); }
        }

        public static string HideMediaDescription
        {
            get { return ResourceManager.GetString("HideMediaDescription", resourceCulture); }
        }

        public static string HideMediaTitle
        {
            get { return ResourceManager.GetString("HideMediaTitle", resourceCulture); }
        }

        public static string InfoMessageTitle
        {
            get { return ResourceManager.GetString("InfoMessageTitle", resourceCulture); }
        }

        public static string InsufficientGraphicCardErrorMessage
        {
            get { return ResourceManager.GetString("InsufficientGraphicCardErrorMessage", resourceCulture); }
        }

        public static string Next
        {
            get { return ResourceManager.GetString("Next", resourceCulture); }
        }

        public static string No
        {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }

        public static string NotAvailable
        {
            get { return ResourceManager.GetString("NotAvailable", resourceCulture); }
        }

        public static string Ok
        {
            get { return ResourceManager.GetString("Ok", resourceCulture); }
        }

        public static string Open
        {
            get { return ResourceManager.GetString("Open", resourceCulture); }
        }

        public static string PasswordDescription
        {
            get { return ResourceManager.GetString("PasswordDescription", resourceCulture); }
        }

        public static string PasswordDisplayModeHint
        {
            get { return ResourceManager.GetString("PasswordDisplayModeHint", resourceCulture); }
        }

        public static string Print
        {
            get { return ResourceManager.GetString("Print", resourceCulture); }
        }

        public static string PrintFrameCommand
        {
            get { return ResourceManager.GetString("PrintFrameCommand", resourceCulture); }
        }

        public static string PrintFrameCommandToolTip
        {
            get { return ResourceManager.GetString("PrintFrameCommandToolTip", resourceCulture); }
        }

        public static string ProgressGenericExportBinary
        {
            get { return ResourceManager.GetString("ProgressGenericExportBinary", resourceCulture); }
        }

        public static string RequiredFieldCardIDOrBirthdate
        {
            get { return ResourceManager.GetString("RequiredFieldCardIDOrBirthdate", resourceCulture); }
        }

        public static string Restore
        {
            get { return ResourceManager.GetString("Restore", resourceCulture); }
        }

        public static string SaveErrorMessage
        {
            get { return ResourceManager.GetString("SaveErrorMessage", resourceCulture); }
        }

        public static string UnitLocationImport
        {
            get { return ResourceManager.GetString("UnitLocationImport", resourceCulture); }
        }

        public static string Unknown
        {
            get { return ResourceManager.GetString("Unknown", resourceCulture); }
        }

        public static string UpdateDialogConfirm
        {
            get { return ResourceManager.GetString("UpdateDialogConfirm", resourceCulture); }
        }

        public static string UpdateDialogDecline
        {
            get { return ResourceManager.GetString("UpdateDialogDecline", resourceCulture); }
        }

        public static string UpdateDialogMessageUpdateRequired
        {
            get { return ResourceManager.GetString("UpdateDialogMessageUpdateRequired", resourceCulture); }
        }

        public static string UpdateDialogTitle
        {
            get { return ResourceManager.GetString("UpdateDialogTitle", resourceCulture); }
        }

        public static string WarningMessageOnError
        {
            get { return ResourceManager.GetString("WarningMessageOnError", resourceCulture); }
        }

        public static string WarningMessageTitle
        {
            get { return ResourceManager.GetString("WarningMessageTitle", resourceCulture); }
        }

        public static string Yes
        {
            get { return ResourceManager.GetString("Yes", resourceCulture); }
        }
    }
}
