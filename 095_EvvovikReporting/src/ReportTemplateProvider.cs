/*
 * Builds report templates from compiled XAML resources. The public GetTemplate checks that both
 * ids are the expected enums, then the private overload loads the template dictionary for the
 * report type and takes the ReportDocument stored under the type's name. Style data (the style
 * dictionary plus header and footer values) is loaded once per style and cached in a static
 * dictionary shared by all instances and guarded by a lock. Each document gets header and footer
 * factories that load a user control with the style merged in, and the style dictionary is also
 * merged into the document and its content.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;
using Evvovik.Sidexis.Reporting.Resources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Reporting
{
	public sealed class ReportTemplateProvider : IReportTemplateProvider
	{
		private static readonly Object _lock = new Object();

		/// <summary>
		/// Every report type currently maps to the same template file. Inside that file, the entry
		/// key is the enum value's name, so ReportTypes.LimitedReport looks up "LimitedReport".
		/// </summary>
		private static readonly Dictionary<ReportTypes, String> _supportedTypes = new Dictionary<ReportTypes, String>
		{
			{ReportTypes.Report, OwsReportTemplateResources.ReportTemplateFileUri},
			{ReportTypes.ReportSingleMedia, OwsReportTemplateResources.ReportTemplateFileUri},
			{ReportTypes.ReportMultiMedia, OwsReportTemplateResources.ReportTemplateFileUri},
			{ReportTypes.LimitedReport, OwsReportTemplateResources.ReportTemplateFileUri},
			{ReportTypes.LimitedReportSingleMedia, OwsReportTemplateResources.ReportTemplateFileUri},
			{ReportTypes.LimitedReportMultiMedia, OwsReportTemplateResources.ReportTemplateFileUri},
		};

		/// <summary>
		/// Item1 is the style dictionary's URI. Item2 and Item3 become the header and footer of
		/// ReportFormatStyleData. A style absent here makes the indexer below throw
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ReportStyles, Tuple<String, String, String>> _supportedStyles = new Dictionary<ReportStyles, Tuple<String, String, String>>
		{
			{ReportStyles.Default, new Tuple<String, String, String>(OwsReportTemplateResources.DefaultStylesUri, OwsReportTemplateResources.DefaultHeaderKey, OwsReportTemplateResources.DefaultFooterKey)},
			{ReportStyles.LeftHorizontal, new Tuple<String, String, String>(OwsReportTemplateResources.LeftHorizontalStylesUri, OwsReportTemplateResources.LeftHorizontalHeaderKey, OwsReportTemplateResources.LeftHorizontalFooterKey)},
			{ReportStyles.RightHorizontal, new Tuple<String, String, String>(OwsReportTemplateResources.RightHorizontalStylesUri, OwsReportTemplateResources.RightHorizontalHeaderKey, OwsReportTemplateResources.RightHorizontalFooterKey)},
			{ReportStyles.CenterHorizontal, new Tuple<String, String, String>(OwsReportTemplateResources.CenterHorizontalStylesUri, OwsReportTemplateResources.CenterHorizontalHeaderKey, OwsReportTemplateResources.CenterHorizontalFooterKey)},
			{ReportStyles.LeftVertical, new Tuple<String, String, String>(OwsReportTemplateResources.LeftVerticalStylesUri, OwsReportTemplateResources.LeftVerticalHeaderKey, OwsReportTemplateResources.LeftVerticalFooterKey)},
			{ReportStyles.RightVertical, new Tuple<String, String, String>(OwsReportTemplateResources.RightVerticalStylesUri, OwsReportTemplateResources.RightVerticalHeaderKey, OwsReportTemplateResources.RightVerticalFooterKey)},
			{ReportStyles.CenterVertical, new Tuple<String, String, String>(OwsReportTemplateResources.CenterVerticalStylesUri, OwsReportTemplateResources.CenterVerticalHeaderKey, OwsReportTemplateResources.CenterVerticalFooterKey)},
		};

		/// <summary>
		/// Filled lazily, one entry per style on first request. A plain Dictionary, so every access
		/// goes through _lock.
		/// </summary>
		private static readonly Dictionary<ReportStyles, ReportFormatStyleData> _styles = new Dictionary<ReportStyles, ReportFormatStyleData>();

		private static IReportDocument GetTemplate(ReportTypes reportType, ReportStyles reportStyle)
		{
			ReportFormatStyleData format = null;

			// An unmapped type throws KeyNotFoundException from the indexer. A missing entry, or
			// one that is not a ReportDocument, yields null and triggers the exception below.
			var document = Load<ResourceDictionary>(_supportedTypes[reportType])[reportType.ToString()] as ReportDocument;
			if (document == null)
			{
				throw new OwsReportException();
			}

			// The lookup, load and Add run under one lock. Otherwise two threads could both miss
			// the cache, and the second Add would throw for a duplicate key.
			lock (_lock)
			{
				if (_styles.TryGetValue(reportStyle, out format) == false)
				{
					var formats = _supportedStyles[reportStyle];
					_styles.Add(reportStyle, new ReportFormatStyleData(reportStyle, Load<ResourceDictionary>(formats.Item1), formats.Item2, formats.Item3));
					format = _styles[reportStyle];
				}
			}

			// The lambdas capture the cached format, so each call loads a fresh header or footer
			// control that shares the one cached style dictionary.
			document.Header.CreateInstance = () => CreateUserControlInstanceWithStyle(format.Header, format.Style);
			document.Footer.CreateInstance = () => CreateUserControlInstanceWithStyle(format.Footer, format.Style);
			// Merged at document and content level so elements in either scope resolve the style's
			// resources.
			document.Resources.MergedDictionaries.Add(format.Style);
			document.Content.Resources.MergedDictionaries.Add(format.Style);
			return document;
		}

		private static UserControl CreateUserControlInstanceWithStyle(Object uri, Object style)
		{
			var result = Load<UserControl>(uri);
			result.Resources.MergedDictionaries.Add((ResourceDictionary)style);
			return result;
		}

		private static T Load<T>(Object sourceUri) where T : class
		{
			// The URI is relative, and a non-string argument throws InvalidCastException. If the
			// loaded component is not a T, the `as` cast yields null and this method throws
			// instead of returning null.
			var result = Application.LoadComponent(new Uri((String)sourceUri, UriKind.Relative)) as T;
			if (result == null)
			{
				throw new OwsReportException();
			}
			return result;
		}

		/// <summary>
		/// The ids arrive as Object. Each is pattern-matched to its enum, and a mismatch throws
		/// with the offending value in the message.
		/// </summary>
		public IReportDocument GetTemplate(Object typeId, Object styleId)
		{
			if ((typeId is ReportTypes type) == false)
			{
				throw new OwsNotSupportedException($"Report for type {typeId} not found!");
			}
			if ((styleId is ReportStyles style) == false)
			{
				throw new OwsNotSupportedException($"Unsupported style {styleId}");
			}
			return GetTemplate(type, style);
		}
	}
}
