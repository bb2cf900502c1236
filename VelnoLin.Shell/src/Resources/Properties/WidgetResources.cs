namespace VelnoLin.Shell.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the widget and media dialog strings of WidgetResources.resx.
    /// </summary>
    public class WidgetResources
    {
        /// <summary>
        /// Created on the first read of ResourceManager and then reused. No lock is taken, so two
        /// threads reading at once may each build one; both read the same base name and assembly,
        /// so either works.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until a caller sets Culture. GetString then uses the current UI culture of the
        /// calling thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so no instance is created outside this assembly; every member is static.
        /// </summary>
        internal WidgetResources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Check-then-create without a lock (see resourceMan).
                if (resourceMan == null)
                {
                    // The base name must equal the embedded resource's full name, namespace plus
                    // file name without ".resx". If the namespace or the file is renamed and the
                    // other is not, every property below throws MissingManifestResourceException
                    // on first use.
                    resourceMan = new global::System.Resources.ResourceManager("VelnoLin.Shell.Resources.Properties.WidgetResources", typeof(WidgetResources).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// One static value for all callers and threads. Setting it changes the text every property
        /// returns from then on.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each property looks its key up again on every read, so a change of Culture applies to
        /// the next read. A caller that stored the string keeps the old text. The key must match a
        /// name in the resx exactly; an unknown key gives null.
        /// </summary>
        public static string MediaDeleteDialog_CannotHideDueToFailedLock
        {
            get { return ResourceManager.GetString("MediaDeleteDialog_CannotHideDueToFailedLock", resourceCulture); }
        }

        public static string MediaDeleteDialog_NotAuthenticated
        {
            get { return ResourceManager.GetString("MediaDeleteDialog_NotAuthenticated", resourceCulture); }
        }

        public static string MediaEraser_MediaNotDeletable
        {
            get { return ResourceManager.GetString("MediaEraser_MediaNotDeletable", resourceCulture); }
        }

        public static string MediaEraser_MediaNotHidden
        {
            get { return ResourceManager.GetString("MediaEraser_MediaNotHidden", resourceCulture); }
        }

        public static string MediaRestoreDialog_MediaRestoreNotPossible
        {
            get { return ResourceManager.GetString("MediaRestoreDialog_MediaRestoreNotPossible", resourceCulture); }
        }

        public static string MediaRestoreDialog_QuestionRestoreMedia
        {
            get { return ResourceManager.GetString("MediaRestoreDialog_QuestionRestoreMedia", resourceCulture); }
        }

        public static string MediaRestoreDialog_QuestionUnHideMedia
        {
            get { return ResourceManager.GetString("MediaRestoreDialog_QuestionUnHideMedia", resourceCulture); }
        }

        public static string MediaRestoreDialog_RestoreMedia
        {
            get { return ResourceManager.GetString("MediaRestoreDialog_RestoreMedia", resourceCulture); }
        }

        public static string MediaRestoreDialog_UnHideMedia
        {
            get { return ResourceManager.GetString("MediaRestoreDialog_UnHideMedia", resourceCulture); }
        }

        public static string MoveMediaDialog_NotAuthenticated
        {
            get { return ResourceManager.GetString("MoveMediaDialog_NotAuthenticated", resourceCulture); }
        }

        public static string PatientDeleteDialog_NotAuthenticated
        {
            get { return ResourceManager.GetString("PatientDeleteDialog_NotAuthenticated", resourceCulture); }
        }

        /// <summary>
        /// The tool tip keys come in pairs, ToolTip_Disabled… and ToolTip_Enabled…, one pair per
        /// widget. Adding a widget means adding both keys.
        /// </summary>
        public static string ToolTip_DisabledMultipleImagePrintCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledMultipleImagePrintCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledResetBrightnessContrastCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledResetBrightnessContrastCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledSingleImagePrintCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledSingleImagePrintCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleAdjustmentModeCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleAdjustmentModeCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleAngleMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleAngleMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleClipping3DCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleClipping3DCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleDensityMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleDensityMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleDistanceMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleDistanceMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleFreeLineDrawingCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleFreeLineDrawingCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleFreeTextCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleFreeTextCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledToggleReferenceMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledToggleReferenceMeasurementCommandWidget", resourceCulture); }
        }

        /// <summary>
        /// This pair has no CommandWidget suffix; its enabled partner is
        /// ToolTip_EnabledViewInLightBox.
        /// </summary>
        public static string ToolTip_DisabledViewInLightBox
        {
            get { return ResourceManager.GetString("ToolTip_DisabledViewInLightBox", resourceCulture); }
        }

        public static string ToolTip_EnabledMultipleImagePrintCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledMultipleImagePrintCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledResetBrightnessContrastCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledResetBrightnessContrastCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledSingleImagePrintCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledSingleImagePrintCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleAdjustmentModeCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleAdjustmentModeCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleAngleMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleAngleMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleClipping3DCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleClipping3DCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleDensityMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleDensityMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleDistanceMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleDistanceMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleFreeLineDrawingCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleFreeLineDrawingCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleFreeTextCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleFreeTextCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledToggleReferenceMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledToggleReferenceMeasurementCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledViewInLightBox
        {
            get { return ResourceManager.GetString("ToolTip_EnabledViewInLightBox", resourceCulture); }
        }
    }
}
