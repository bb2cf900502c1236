namespace Evvovik.Sidexis.Common.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the common strings of Resources.resx.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CommandLineParamNotSupported
        {
            get { return ResourceManager.GetString("CommandLineParamNotSupported", resourceCulture); }
        }

        public static string ComparePlusAdjustmentFailed
        {
            get { return ResourceManager.GetString("ComparePlusAdjustmentFailed", resourceCulture); }
        }

        public static string ContextMenu_3DAdjust
        {
            get { return ResourceManager.GetString("ContextMenu_3DAdjust", resourceCulture); }
        }

        public static string ContextMenu_CadCamEditor
        {
            get { return ResourceManager.GetString("ContextMenu_CadCamEditor", resourceCulture); }
        }

        public static string ContextMenu_CopyToClipboard
        {
            get { return ResourceManager.GetString("ContextMenu_CopyToClipboard", resourceCulture); }
        }

        public static string ContextMenu_ResetSliceRotations
        {
            get { return ResourceManager.GetString("ContextMenu_ResetSliceRotations", resourceCulture); }
        }

        public static string ContextMenu_TransferFunctionEditor
        {
            get { return ResourceManager.GetString("ContextMenu_TransferFunctionEditor", resourceCulture); }
        }

        public static string DeviceAquisitionStartNotPossible
        {
            get { return ResourceManager.GetString("DeviceAquisitionStartNotPossible", resourceCulture); }
        }

        public static string DisabledSwapImagesMultipleUsagesContextMenuTooltip
        {
            get { return ResourceManager.GetString("DisabledSwapImagesMultipleUsagesContextMenuTooltip", resourceCulture); }
        }

        public static string ErrorExecutingCommandLineParam
        {
            get { return ResourceManager.GetString("ErrorExecutingCommandLineParam", resourceCulture); }
        }

        public static string ExposureSettings
        {
            get { return ResourceManager.GetString("ExposureSettings", resourceCulture); }
        }

        public static string FileSelection_AllFiles
        {
            get { return ResourceManager.GetString("FileSelection_AllFiles", resourceCulture); }
        }

        public static string FileSelection_ImageFiles
        {
            get { return ResourceManager.GetString("FileSelection_ImageFiles", resourceCulture); }
        }

        public static string HelpTitle
        {
            get { return ResourceManager.GetString("HelpTitle", resourceCulture); }
        }

        public static string Help_SidexisManualOnlineUrl
        {
            get { return ResourceManager.GetString("Help_SidexisManualOnlineUrl", resourceCulture); }
        }

        public static string ImportProgressShortText
        {
            get { return ResourceManager.GetString("ImportProgressShortText", resourceCulture); }
        }

        public static string ImportProgressText
        {
            get { return ResourceManager.GetString("ImportProgressText", resourceCulture); }
        }

        public static string ImportObservedException
        {
            get { return ResourceManager.GetString("ImportObservedException", resourceCulture); }
        }

        public static string ImportUnknownMediaTypeText
        {
            get { return ResourceManager.GetString("ImportUnknownMediaTypeText", resourceCulture); }
        }

        public static string Label_Cancel
        {
            get { return ResourceManager.GetString("Label_Cancel", resourceCulture); }
        }

        public static string Label_CancelRestore
        {
            get { return ResourceManager.GetString("Label_CancelRestore", resourceCulture); }
        }

        public static string Label_ChangeView
        {
            get { return ResourceManager.GetString("Label_ChangeView", resourceCulture); }
        }

        public static string Label_Discard
        {
            get { return ResourceManager.GetString("Label_Discard", resourceCulture); }
        }

        public static string Label_LongTextHint
        {
            get { return ResourceManager.GetString("Label_LongTextHint", resourceCulture); }
        }

        public static string Label_Overwrite
        {
            get { return ResourceManager.GetString("Label_Overwrite", resourceCulture); }
        }

        public static string Label_OverwriteHint
        {
            get { return ResourceManager.GetString("Label_OverwriteHint", resourceCulture); }
        }

        public static string Label_OverwriteHintLock
        {
            get { return ResourceManager.GetString("Label_OverwriteHintLock", resourceCulture); }
        }

        public static string Label_Save
        {
            get { return ResourceManager.GetString("Label_Save", resourceCulture); }
        }

        public static string Label_TileSizeLarge
        {
            get { return ResourceManager.GetString("Label_TileSizeLarge", resourceCulture); }
        }

        public static string Label_TileSizeMedium
        {
            get { return ResourceManager.GetString("Label_TileSizeMedium", resourceCulture); }
        }

        public static string Label_TileSizeSmall
        {
            get { return ResourceManager.GetString("Label_TileSizeSmall", resourceCulture); }
        }

        public static string MediaFrame_IsOblique
        {
            get { return ResourceManager.GetString("MediaFrame_IsOblique", resourceCulture); }
        }

        public static string Menuheader_About
        {
            get { return ResourceManager.GetString("Menuheader_About", resourceCulture); }
        }

        public static string MeshDescriptor_Buccal_Text
        {
            get { return ResourceManager.GetString("MeshDescriptor_Buccal_Text", resourceCulture); }
        }

        public static string MeshDescriptor_LowerJaw_Text
        {
            get { return ResourceManager.GetString("MeshDescriptor_LowerJaw_Text", resourceCulture); }
        }

        public static string MeshDescriptor_Other_Text
        {
            get { return ResourceManager.GetString("MeshDescriptor_Other_Text", resourceCulture); }
        }

        public static string MeshDescriptor_Unspecified_Text
        {
            get { return ResourceManager.GetString("MeshDescriptor_Unspecified_Text", resourceCulture); }
        }

        public static string MeshDescriptor_UpperJaw_Text
        {
            get { return ResourceManager.GetString("MeshDescriptor_UpperJaw_Text", resourceCulture); }
        }

        public static string MoveMediaContextMenu
        {
            get { return ResourceManager.GetString("MoveMediaContextMenu", resourceCulture); }
        }

        public static string MoveMediaContextMenuTooltip
        {
            get { return ResourceManager.GetString("MoveMediaContextMenuTooltip", resourceCulture); }
        }

        public static string MoveMediaDisabledContextMenuTooltip
        {
            get { return ResourceManager.GetString("MoveMediaDisabledContextMenuTooltip", resourceCulture); }
        }

        public static string NameCanNotBeEmpty
        {
            get { return ResourceManager.GetString("NameCanNotBeEmpty", resourceCulture); }
        }

        public static string NewMediaPresent
        {
            get { return ResourceManager.GetString("NewMediaPresent", resourceCulture); }
        }

        public static string PresentationConfigurationTitle
        {
            get { return ResourceManager.GetString("PresentationConfigurationTitle", resourceCulture); }
        }

        public static string Progress_PreparingDisplay
        {
            get { return ResourceManager.GetString("Progress_PreparingDisplay", resourceCulture); }
        }

        public static string RestartRequiredContinueOption
        {
            get { return ResourceManager.GetString("RestartRequiredContinueOption", resourceCulture); }
        }

        public static string RestartRequiredMessage
        {
            get { return ResourceManager.GetString("RestartRequiredMessage", resourceCulture); }
        }

        public static string SaveSession_NoSessionNameHint
        {
            get { return ResourceManager.GetString("SaveSession_NoSessionNameHint", resourceCulture); }
        }

        public static string SplashScreenAbout_Label_WebLink
        {
            get { return ResourceManager.GetString("SplashScreenAbout_Label_WebLink", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_3D
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_3D", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_CadCam
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_CadCam", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_Ceph
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_Ceph", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_IO
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_IO", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_Other
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_Other", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_Pan
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_Pan", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_Photo
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_Photo", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_Plan
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_Plan", resourceCulture); }
        }

        public static string Timeline_ClassificationLabel_ViewSet
        {
            get { return ResourceManager.GetString("Timeline_ClassificationLabel_ViewSet", resourceCulture); }
        }

        public static string Title_Session
        {
            get { return ResourceManager.GetString("Title_Session", resourceCulture); }
        }

        public static string Title_Session_Copy
        {
            get { return ResourceManager.GetString("Title_Session_Copy", resourceCulture); }
        }

        public static string Title_Untitled
        {
            get { return ResourceManager.GetString("Title_Untitled", resourceCulture); }
        }

        public static string ToolTip_CadCamEditor
        {
            get { return ResourceManager.GetString("ToolTip_CadCamEditor", resourceCulture); }
        }

        public static string ToolTip_CadCamEditor_Disabled
        {
            get { return ResourceManager.GetString("ToolTip_CadCamEditor_Disabled", resourceCulture); }
        }

        public static string ToolTip_CanNotSignOffCurrentPatient
        {
            get { return ResourceManager.GetString("ToolTip_CanNotSignOffCurrentPatient", resourceCulture); }
        }

        public static string ToolTip_CopyToClipboard
        {
            get { return ResourceManager.GetString("ToolTip_CopyToClipboard", resourceCulture); }
        }

        public static string ToolTip_ResetSliceRotations
        {
            get { return ResourceManager.GetString("ToolTip_ResetSliceRotations", resourceCulture); }
        }

        public static string ToolTip_ResetSliceRotations_Disabled
        {
            get { return ResourceManager.GetString("ToolTip_ResetSliceRotations_Disabled", resourceCulture); }
        }

        public static string ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation
        {
            get { return ResourceManager.GetString("ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation", resourceCulture); }
        }

        public static string ToolTip_TransferFunctionEditor
        {
            get { return ResourceManager.GetString("ToolTip_TransferFunctionEditor", resourceCulture); }
        }

        public static string ToolTip_TransferFunctionEditor_Disabled
        {
            get { return ResourceManager.GetString("ToolTip_TransferFunctionEditor_Disabled", resourceCulture); }
        }

        public static string Viewset_Message_Retake_Failed
        {
            get { return ResourceManager.GetString("Viewset_Message_Retake_Failed", resourceCulture); }
        }

        public static string Viewset_Tooltip_Button_Retake_Enabled
        {
            get { return ResourceManager.GetString("Viewset_Tooltip_Button_Retake_Enabled", resourceCulture); }
        }

        public static string Warning_ErroneousMedia
        {
            get { return ResourceManager.GetString("Warning_ErroneousMedia", resourceCulture); }
        }

        public static string Warning_IncompleteVolumeDisplayed
        {
            get { return ResourceManager.GetString("Warning_IncompleteVolumeDisplayed", resourceCulture); }
        }

        public static string Warning_IsOutsourced
        {
            get { return ResourceManager.GetString("Warning_IsOutsourced", resourceCulture); }
        }

        public static string Warning_LowSpaceInPDATA
        {
            get { return ResourceManager.GetString("Warning_LowSpaceInPDATA", resourceCulture); }
        }

        public static string Warning_MediaHasMoved
        {
            get { return ResourceManager.GetString("Warning_MediaHasMoved", resourceCulture); }
        }

        public static string Warning_MediatypeNotSupported
        {
            get { return ResourceManager.GetString("Warning_MediatypeNotSupported", resourceCulture); }
        }

        public static string Warning_OpenMediaFailed
        {
            get { return ResourceManager.GetString("Warning_OpenMediaFailed", resourceCulture); }
        }

        public static string MenuItem_DeleteSession
        {
            get { return ResourceManager.GetString("MenuItem_DeleteSession", resourceCulture); }
        }

        public static string ToolTip_DeleteCurrentSession
        {
            get { return ResourceManager.GetString("ToolTip_DeleteCurrentSession", resourceCulture); }
        }
    }
}
