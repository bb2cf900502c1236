/*
 * Bundles a report style id with its WPF resource dictionary and its header and footer text. Every
 * value is set once in the constructor and read back through getters.
 */
namespace Evvovik.Reporting
{
    using System.Windows;
    using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

    internal sealed class ReportFormatStyleData
    {
        private readonly ReportStyles _id;
        private readonly ResourceDictionary _style;
        private readonly string _header;
        private readonly string _footer;

        public ReportStyles Id
        {
            get
            { return _id; }
        }

        /// <summary>
        /// Name is the enum member's name, or the value's numeric text when the value is not a
        /// defined member.
        /// </summary>
        public string Name
        {
            get { return Id.ToString(); }
        }

        public ResourceDictionary Style
        {
            get
            { return _style; }
        }

        public string Header
        {
            get
            { return _header; }
        }

        public string Footer
        {
            get
            { return _footer; }
        }

        public ReportFormatStyleData(ReportStyles id, ResourceDictionary style, string header, string footer)
        {
            _id = id;
            _style = style;
            _header = header;
            _footer = footer;
        }
    }
}
