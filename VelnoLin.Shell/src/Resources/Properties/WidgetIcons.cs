namespace VelnoLin.Shell.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the widget icon addresses of WidgetIcons.resx.
    /// </summary>
    public class WidgetIcons
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal WidgetIcons()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("VelnoLin.Shell.Resources.Properties.WidgetIcons", typeof(WidgetIcons).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Icon_DensityMeasurement
        {
            get { return ResourceManager.GetString("Icon_DensityMeasurement", resourceCulture); }
        }

        public static string Icon_ResetBrightnessContrastCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ResetBrightnessContrastCommandWidget", resourceCulture); }
        }

        public static string Icon_ToggleAdjustmentModeCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ToggleAdjustmentModeCommandWidget", resourceCulture); }
        }

        public static string Icon_ToggleAngleMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ToggleAngleMeasurementCommandWidget", resourceCulture); }
        }

        public static string Icon_ToggleClipping3DCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ToggleClipping3DCommandWidget", resourceCulture); }
        }

        public static string Icon_ToggleDistanceMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ToggleDistanceMeasurementCommandWidget", resourceCulture); }
        }

        public static string Icon_ToggleFreeLineDrawingCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ToggleFreeLineDrawingCommandWidget", resourceCulture); }
        }

        public static string Icon_ToggleReferenceMeasurementCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ToggleReferenceMeasurementCommandWidget", resourceCulture); }
        }
    }
}
