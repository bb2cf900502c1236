/*
 * Built-in widget identifiers kept as static readonly strings rather than constants, so their
 * values are read at run time instead of being copied into referencing assemblies. Each value
 * equals its field name, except one view filter entry.
 */
namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Holds only static fields; read them through the type name, e.g.
    /// SystemBuiltinWidgets.OpenMedia.
    /// </summary>
    public class SystemBuiltinWidgets
    {
        public static readonly string MultipleImagePrint = "MultipleImagePrint";
        public static readonly string SingleImagePrint = "SingleImagePrint";
        public static readonly string OpenTransferFunctionEditor = "OpenTransferFunctionEditor";
        public static readonly string OpenPanoramaRegionEditor = "OpenPanoramaRegionEditor";
        public static readonly string TokenWriter = "TokenWriter";
        public static readonly string TogglePositionGuide = "TogglePositionGuide";
        public static readonly string OpenMedia = "OpenMedia";
        public static readonly string ObjectBrowser = "ObjectBrowser";
        public static readonly string ChangeMediaFrameType = "ChangeMediaFrameType";
        public static readonly string AutoLayout = "AutoLayout";
        public static readonly string ChangeViewMode = "ChangeViewMode";
        /// <summary>
        /// The PrintPreview_ entries keep the prefix in their values too, e.g.
        /// "PrintPreview_ZoomIn", so a lookup must use the full underscored string.
        /// </summary>
        public static readonly string PrintPreview_AnonymizePatientInfo = "PrintPreview_AnonymizePatientInfo";
        public static readonly string PrintPreview_PrinterSelection = "PrintPreview_PrinterSelection";
        public static readonly string PrintPreview_PrinterSettings = "PrintPreview_PrinterSettings";
        public static readonly string PrintPreview_ZoomIn = "PrintPreview_ZoomIn";
        public static readonly string PrintPreview_ZoomOut = "PrintPreview_ZoomOut";
        public static readonly string PrintPreview_ShowActualSize = "PrintPreview_ShowActualSize";
        public static readonly string PrintPreview_FitToWidth = "PrintPreview_FitToWidth";
        public static readonly string PrintPreview_FitToWholePage = "PrintPreview_FitToWholePage";
        public static readonly string ViewFilter_AddSharpen = "ViewFilter_AddSharpen";
        public static readonly string ViewFilter_AddRelief = "ViewFilter_AddRelief";
        public static readonly string ViewFilter_AddOptimizeContrast = "ViewFilter_AddOptimizeContrast";
        public static readonly string ViewFilter_AddNoiseReduction = "ViewFilter_AddNoiseReduction";
        /// <summary>
        /// The value differs from the field name: it ends in "LowpassFilter", so the string
        /// "ViewFilter_AddLowpass" does not match this entry.
        /// </summary>
        public static readonly string ViewFilter_AddLowpass = "ViewFilter_AddLowpassFilter";
        public static readonly string ViewFilter_Reset = "ViewFilter_Reset";
    }
}
