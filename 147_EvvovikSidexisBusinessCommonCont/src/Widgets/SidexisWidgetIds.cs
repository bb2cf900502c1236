namespace Evvovik.Sidexis.Business.Common.Contracts.Widgets
{
    /// <summary>
    /// The ids of the toolbar widgets; a widget passes its id to its base class, and order rules
    /// and registrations refer to widgets by it.
    /// </summary>
    public static class SidexisWidgetIds
    {
        /// <summary>
        /// Through nameof each id equals its constant's name, so renaming a constant also changes
        /// the id string. Anything that compares against the old text would then no longer match.
        /// </summary>
        public const string ChangeMediaFrameType = nameof(ChangeMediaFrameType);

        public const string ChangeViewMode = nameof(ChangeViewMode);

        public const string MultipleImagePrint = nameof(MultipleImagePrint);

        public const string OpenGrayscaleEditor = nameof(OpenGrayscaleEditor);

        public const string OpenPanoramaRegionEditor = nameof(OpenPanoramaRegionEditor);

        public const string OpenSTLEditor = nameof(OpenSTLEditor);

        public const string OpenTransferFunctionEditor = nameof(OpenTransferFunctionEditor);

        /// <summary>
        /// The prefix before the underscore groups related widgets such as PrintPreview_ and
        /// ViewFilter_. It is part of the id string, not only of the constant name.
        /// </summary>
        public const string PrintPreview_AnonymizedPatientInfo = nameof(PrintPreview_AnonymizedPatientInfo);

        public const string PrintPreview_FitToWholePage = nameof(PrintPreview_FitToWholePage);

        public const string PrintPreview_FitToWidth = nameof(PrintPreview_FitToWidth);

        public const string PrintPreview_PrinterSelection = nameof(PrintPreview_PrinterSelection);

        public const string PrintPreview_PrinterSettings = nameof(PrintPreview_PrinterSettings);

        public const string PrintPreview_ShowActualSize = nameof(PrintPreview_ShowActualSize);

        public const string PrintPreview_ZoomIn = nameof(PrintPreview_ZoomIn);

        public const string PrintPreview_ZoomOut = nameof(PrintPreview_ZoomOut);

        public const string RotateAndMirror = nameof(RotateAndMirror);

        public const string SingleImagePrint = nameof(SingleImagePrint);

        public const string TogglePositionGuide = nameof(TogglePositionGuide);

        public const string TokenWriter = nameof(TokenWriter);

        public const string ViewFilter_AddInversion = nameof(ViewFilter_AddInversion);

        public const string ViewFilter_AddLowpass = nameof(ViewFilter_AddLowpass);

        public const string ViewFilter_AddNoiseReduction = nameof(ViewFilter_AddNoiseReduction);

        public const string ViewFilter_AddOptimizeContrast = nameof(ViewFilter_AddOptimizeContrast);

        public const string ViewFilter_AddPseudoColor = nameof(ViewFilter_AddPseudoColor);

        public const string ViewFilter_AddRelief = nameof(ViewFilter_AddRelief);

        public const string ViewFilter_AddSharpen = nameof(ViewFilter_AddSharpen);

        public const string ViewFilter_Reset = nameof(ViewFilter_Reset);
    }
}
