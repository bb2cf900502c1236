namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The ids of the framework's own toolbar widgets (media frame interactions), by which order
    /// rules and registrations refer to them.
    /// </summary>
    public static class OwsWidgetIds
    {
        public const string MediaFrameInteraction_BrightnessContrastAdjustment = nameof(MediaFrameInteraction_BrightnessContrastAdjustment);

        public const string ResetBrightnessContrast = nameof(ResetBrightnessContrast);

        public const string MediaFrameInteraction_DensityMeasurement = nameof(MediaFrameInteraction_DensityMeasurement);

        public const string MediaFrameInteraction_Clipping3D = nameof(MediaFrameInteraction_Clipping3D);

        public const string MediaFrameInteraction_AngleMeasurement = nameof(MediaFrameInteraction_AngleMeasurement);

        public const string MediaFrameInteraction_DistanceMeasurement = nameof(MediaFrameInteraction_DistanceMeasurement);

        public const string MediaFrameInteraction_FreeLineDrawing = nameof(MediaFrameInteraction_FreeLineDrawing);

        public const string MediaFrameInteraction_ReferenceMeasurement = nameof(MediaFrameInteraction_ReferenceMeasurement);
    }
}
