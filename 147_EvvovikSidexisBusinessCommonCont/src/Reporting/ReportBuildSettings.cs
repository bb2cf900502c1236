/*
 * Mutable options for building a report: target size and DPI, header/footer and anonymization
 * switches, layout format, scaling mode, an optional region of interest, overlay and findings
 * flags, two title templates, and scale and centering flags. None of the setters raises a change
 * notification.
 */
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public class ReportBuildSettings
    {
        public Size TargetSize { get; set; }
        public double TargetDPI { get; set; }

        private bool _disableHeaderFooter;
        public bool DisableHeaderFooter
        {
            get => _disableHeaderFooter;
            set => _disableHeaderFooter = value;
        }

        private bool _anonymizePatient;
        public bool AnonymizePatient
        {
            get => _anonymizePatient;
            set => _anonymizePatient = value;
        }

        private ReportLayoutFormats _layoutFormat;
        public ReportLayoutFormats LayoutFormat
        {
            get => _layoutFormat;
            set => _layoutFormat = value;
        }

        private ScalingMode _scalingMode;
        public ScalingMode ScalingMode
        {
            get => _scalingMode;
            set => _scalingMode = value;
        }

        /// <summary>
        /// Nullable, and null until assigned.
        /// </summary>
        public Rect? ROI { get; set; }

        /// <summary>
        /// ShowOverlays is the only flag that starts true; DisableHeaderFooter, AnonymizePatient,
        /// EnsureScales, Center and ShowFindings all start false.
        /// </summary>
        private bool _showOverlays = true;
        public bool ShowOverlays
        {
            get => _showOverlays;
            set => _showOverlays = value;
        }

        private string _imageTitleFormat = "<DATETIME>[,<DAP>][, <VIEW>]";
        public string ImageTitleFormat
        {
            get => _imageTitleFormat;
            set => _imageTitleFormat = value;
        }

        /// <summary>
        /// Differs from the default image template only in having a line break before &lt;DAP&gt;
        /// where that template has a comma.
        /// </summary>
        private string _reportTitleFormat = "<DATETIME>[\n<DAP>][, <VIEW>]";
        public string ReportTitleFormat
        {
            get => _reportTitleFormat;
            set => _reportTitleFormat = value;
        }

        public bool EnsureScales { get; set; }

        private bool _center;
        public bool Center
        {
            get => _center;
            set => _center = value;
        }

        public bool ShowFindings { get; set; }
    }
}
