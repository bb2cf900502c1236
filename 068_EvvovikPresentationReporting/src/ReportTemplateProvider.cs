/*
 * Builds report documents for a report type and style from compiled XAML resources. The public
 * GetTemplate checks the argument types. The private overload then loads the type's resource
 * dictionary anew on each call and takes the ReportDocument stored under the enum name. Style data
 * comes from a static cache that is filled under a lock on first use. The header and footer
 * receive factories that load their user control with the style merged in, and the style is also
 * merged into the document and its content.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

namespace Evvovik.Presentation.Reporting
{
    public sealed class ReportTemplateProvider : IReportTemplateProvider
    {
        /// <summary>
        /// Relative component URIs resolved by Application.LoadComponent within the module
        /// assembly.
        /// </summary>
        private const string SINGLE_IMAGE_REPORT_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/SingleImageReport.xaml";
        private const string MULTI_IMAGE_REPORT_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/MultiImageReport.xaml";

        private const string DEFAULT_STYLE_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/DefaultStyle.xaml";
        private const string DEFAULT_HEADER_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/DefaultHeader.xaml";
        private const string DEFAULT_FOOTER_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/DefaultFooter.xaml";

        private const string DICOM_STYLE_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/DicomStyle.xaml";
        private const string DICOM_HEADER_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/DicomHeader.xaml";
        private const string DICOM_FOOTER_URI = "/Evvovik.Presentation.ReportingModule;component/Reports/DicomFooter.xaml";

        /// <summary>
        /// Guards only the static _styles cache, which all instances share.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Report types missing from this table throw KeyNotFoundException at lookup.
        /// </summary>
        private static readonly Dictionary<ReportTypes, string> _supportedTypes = new Dictionary<ReportTypes, string>
        {
            { ReportTypes.SingleImageReport, SINGLE_IMAGE_REPORT_URI },
            { ReportTypes.MultiImageReport, MULTI_IMAGE_REPORT_URI }
        };

        /// <summary>
        /// Item1 is the style dictionary, Item2 the header and Item3 the footer URI; styles missing
        /// from the table throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ReportStyles, Tuple<string, string, string>> _supportedStyles = new Dictionary<ReportStyles, Tuple<string, string, string>>
        {
            { ReportStyles.Default, new Tuple<string, string, string>(DEFAULT_STYLE_URI, DEFAULT_HEADER_URI, DEFAULT_FOOTER_URI) },
            { ReportStyles.DICOM, new Tuple<string, string, string>(DICOM_STYLE_URI, DICOM_HEADER_URI, DICOM_FOOTER_URI) }
        };

        /// <summary>
        /// Each style's dictionary is loaded once and then shared by every document built with that
        /// style; headers and footers are stored only as URIs and loaded per instance.
        /// </summary>
        private static readonly Dictionary<ReportStyles, ReportFormatStyleData> _styles = new Dictionary<ReportStyles, ReportFormatStyleData>();

        private static IReportDocument GetTemplate(ReportTypes reportType, ReportStyles reportStyle)
        {
            // The document is read by the enum member name, for example key "SingleImage" for
            // ReportTypes.SingleImageReport. A missing or different-typed entry throws
            // OwsReportException.
            if (!(Load<ResourceDictionary>(_supportedTypes[reportType])[reportType.ToString()] is ReportDocument document))
            {
                throw new OwsReportException();
            }

            ReportFormatStyleData format;

            lock (_lock)
            {
                // Checking and adding inside the same lock stops two threads from both adding the
                // style, which would make Dictionary.Add throw.
                if (!_styles.TryGetValue(reportStyle, out format))
                {
                    var resourceUris = _supportedStyles[reportStyle];

                    _styles.Add(reportStyle, new ReportFormatStyleData(reportStyle, Load<ResourceDictionary>(resourceUris.Item1), resourceUris.Item2, resourceUris.Item3));
                    format = _styles[reportStyle];
                }
            }

            ((HeaderFooterBase)document.Header).CreateInstance = () => CreateUserControlInstanceWithStyle(format.Header, format.Style);
            ((HeaderFooterBase)document.Footer).CreateInstance = () => CreateUserControlInstanceWithStyle(format.Footer, format.Style);

            // The document's Header and Footer must derive from HeaderFooterBase, or the casts
            // above throw InvalidCastException. The shared style is merged at both the document
            // and the content level.
            document.Resources.MergedDictionaries.Add(format.Style);
            document.Content.Resources.MergedDictionaries.Add(format.Style);

            return document;
        }

        /// <summary>
        /// Every call loads a new user control, so each header or footer instance is separate while
        /// they all share the style.
        /// </summary>
        private static UserControl CreateUserControlInstanceWithStyle(string uri, ResourceDictionary style)
        {
            var userControl = Load<UserControl>(uri);
            userControl.Resources.MergedDictionaries.Add(style);

            return userControl;
        }

        /// <summary>
        /// Because of the as-cast, a resource that loads as some other type is reported the same
        /// way as a null result, as OwsReportException.
        /// </summary>
        private static T Load<T>(string sourceUri) where T : class
        {
            var loadedObject = Application.LoadComponent(new Uri(sourceUri, UriKind.Relative)) as T;

            if (loadedObject == null)
            {
                throw new OwsReportException();
            }

            return loadedObject;
        }

        /// <summary>
        /// Ids arrive as object; values that are not the expected enums throw
        /// OwsNotSupportedException, while enum values missing from the tables throw
        /// KeyNotFoundException.
        /// </summary>
        public IReportDocument GetTemplate(object typeId, object styleId)
        {
            if (!(typeId is ReportTypes))
            {
                throw new OwsNotSupportedException($"Report for type {typeId} not found!");
            }

            if (!(styleId is ReportStyles))
            {
                throw new OwsNotSupportedException($"Unsupported style {styleId}");
            }

            return GetTemplate((ReportTypes)typeId, (ReportStyles)styleId);
        }
    }
}
