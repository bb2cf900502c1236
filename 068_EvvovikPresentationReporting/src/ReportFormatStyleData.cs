/*
 * Immutable data for one report style: its ReportStyles id, the loaded style dictionary, and the
 * header and footer component URIs. Name is the enum member's name. ReportTemplateProvider caches
 * one instance per style.
 */
using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Presentation.Reporting
{
    internal sealed class ReportFormatStyleData
    {
        public ReportStyles Id { get; }

        public string Name
        {
            get { return Id.ToString(); }
        }

        public ResourceDictionary Style { get; }

        public string Header { get; }

        public string Footer { get; }

        public ReportFormatStyleData(ReportStyles id, ResourceDictionary style, string header, string footer)
        {
            Id = id;
            Style = style;
            Header = header;
            Footer = footer;
        }
    }
}
