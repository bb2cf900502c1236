/*
 * Holds a report's type, diagnostic type and version as WPF dependency properties, so they can be
 * set from XAML, bound or styled. The static constructor registers all three properties once, and
 * each CLR property only forwards to GetValue and SetValue.
 */
using System;
using System.Windows;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public class ReportMetadata : DependencyObject
    {
        public static readonly DependencyProperty VersionProperty;
        public static readonly DependencyProperty ReportTypeProperty;
        public static readonly DependencyProperty DiagnosticTypeProperty;

        public ReportType ReportType
        {
            get => (ReportType)GetValue(ReportTypeProperty);
            set => SetValue(ReportTypeProperty, value);
        }

        public ReportVersion Version
        {
            get => (ReportVersion)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }

        public DiagnosticType DiagnosticType
        {
            get => (DiagnosticType)GetValue(DiagnosticTypeProperty);
            set => SetValue(DiagnosticTypeProperty, value);
        }

        /// <summary>
        /// Runs once before the type is first used, so the readonly property fields are assigned
        /// before any getter or setter reads them.
        /// </summary>
        static ReportMetadata()
        {
            // When never assigned, ReportType and DiagnosticType read back as their Unspecified
            // members.
            ReportTypeProperty = DependencyProperty.Register(
                "ReportType", typeof(ReportType), typeof(ReportMetadata),
                new UIPropertyMetadata(Reporting.ReportType.Unspecified));

            DiagnosticTypeProperty = DependencyProperty.Register(
                "DiagnosticType", typeof(DiagnosticType), typeof(ReportMetadata),
                new UIPropertyMetadata(Reporting.DiagnosticType.Unspecified));

            // Version has no default, so an unset Version reads back as null.
            VersionProperty = DependencyProperty.Register(
                "Version", typeof(ReportVersion), typeof(ReportMetadata),
                new UIPropertyMetadata(null));
        }
    }
}
