using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using JetBrains.Annotations;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
  /// <summary>
  ///   Provides a paginator that supports -under certain conditions- single images with
  ///   multiple findings spread over more than one page. All other data is displayed on
  ///   a single page.
  /// </summary>
  /// <remarks>
  ///   This implementation can use a variable page count for performance reasons
  /// </remarks>
  [UsedImplicitly]
  internal sealed partial class SingleImagePaginator : ReportPaginator
  {
    private readonly List<ImageReportInfoItem> _pages;
    private Size _pageSize;
    private int _pageCount;

    #region Overrides of ReportPaginator

    /// <summary>
    ///   This implementation does not use a fixed page count. We cannot support a fixed (static) page coumt at all since
    ///   we have one image over several pages which needs to be split at runtime and the amount/size of findings might
    ///   change any moment (e.g. if edited by the user)
    /// </summary>
    public override Boolean IsPageCountValid => true;

    /// <summary>
    ///   Gets the total page count without checking the current validity. Should
    ///   only be used for doing a post mortem review of the built document.
    /// </summary>
    public override int PageCount
    {
      get
      {
        EnsureReportAvailable();
        return _pageCount;
      }
    }

    /// <summary>
    ///   Sets and provides the size of a page
    /// </summary>
    /// <exception cref="ReportPageTooSmallException">
    ///   value is smaller than the space reserved by <see cref="GetReservedPageSpace" />
    /// </exception>
    public override Size PageSize
    {
      get { return _pageSize; }
      set
      {
        var reserved = GetReservedPageSpace(value);
        // The page must at least hold the padding plus the scaled header and footer. Otherwise the
        // content area would have a negative size.
        if (value.Width < reserved.Width) throw new ReportPageTooSmallException();
        if (value.Height < reserved.Height) throw new ReportPageTooSmallException();

        _pageSize = value;
      }
    }

    /// <summary>Gets an object representing the document to be paginated.</summary>
    /// <returns>
    ///   The <see cref="T:System.Windows.Documents.IDocumentPaginatorSource" /> to be paginated. This is implemented by, and
    ///   can be obtained from, an existing <see cref="T:System.Windows.Documents.FixedDocument" /> or
    ///   <see cref="T:System.Windows.Documents.FlowDocument" />.
    /// </returns>
    public override IDocumentPaginatorSource Source => this.ReportDocument;

    /// <summary>
    ///   Gets a <see cref="T:System.Windows.Documents.DocumentPage" /> for the document page that corresponds to a given page
    ///   number.
    /// </summary>
    /// <returns>
    ///   The <see cref="T:System.Windows.Documents.DocumentPage" /> for the document page corresponding to the page number
    ///   <paramref name="pageNumber" />.
    /// </returns>
    /// <param name="pageNumber">Zero-based page number of the document page that is needed. </param>
    public override DocumentPage GetPage(int pageNumber)
    {
      return BuildPage(pageNumber);
    }

    #endregion

    #region Layout/Pagination

    /// <summary>
    ///   This method splits pages (if any found) and creates a new one if the main content does not fit onto given page
    /// </summary>
    private void BuildReportPage()
    {
      UpdatePageOrientation(ReportDocument.DataContext);
      // Page number 0 and the current page count are only used here to measure the layout. The
      // real page numbers are applied later in BuildPage.
      RefreshDataContext(default(Int32), ReportDocument.DataContext);
      Visual.Measure(PageSize);
      Visual.Arrange(new Rect(new Point(), PageSize));
      Visual.UpdateLayout();

      //We just need to get an image once to check if main content does not fit onto a page
      var aReportImage = VisualHelpers.FindChild<ReportImage>(Content);
      
      var reportInfo = ReportDocument.DataContext as ImageReportInfoItem;
      
      if (reportInfo == null) throw new OwsInvalidArgumentException("Cannot build a page!: ReportDocument.DataContext should be of type ImageReportInfoItem and should not be null!");

      //Everything stays on a single page unless the content is too high and the image is small enough to be split from its findings
      if (Content.ActualHeight <= 0.8 * PageSize.Height || !(aReportImage.ActualHeight < 0.66 * Visual.ActualHeight))
      {
        _pageCount = 1;
        _pages.Add(reportInfo);
        return;
      }

      //The image gets a page of its own, the findings continue on the subsequent page(s)
      _pages.Add(UpdatePageByUsingFindings(0, 0, true));
      _pageCount = 1;

      var findingCount = reportInfo.Findings.Count;
      // With no findings there is only the image page to show, so the report has exactly one page.
      if (findingCount == 0) return;

      var endIndex = findingCount;
      var reportInfoPage = UpdatePageByUsingFindings(0, endIndex, false);
      UpdatePageOrientation(reportInfoPage);

      RefreshDataContext(default(Int32), reportInfoPage);
      Visual.Measure(PageSize);
      Visual.Arrange(new Rect(new Point(), PageSize));

      //All findings fit onto one additional page
      if (Content.ActualHeight <= 0.8 * PageSize.Height)
      {
        _pages.Add(reportInfoPage);
        _pageCount++;
        return;
      }

      // Starting one below the full count skips re-measuring the layout that was just shown not to
      // fit. With 5 findings the first trial page holds findings 0 to 3.
      endIndex--;
      var startIndex = 0;
      do
      {
        //Remove findings from the end of the page until the page fits or only one finding is left
        while (true)
        {
          var findingsPage = UpdatePageByUsingFindings(startIndex, endIndex, false);
          UpdatePageOrientation(findingsPage);

          RefreshDataContext(default(Int32), findingsPage);
          Visual.Measure(PageSize);
          Visual.Arrange(new Rect(new Point(), PageSize));

          var isSingleLineHeaderFooter = Content.ActualHeight <= 0.8 * PageSize.Height;
          // Once a page is down to a single finding it is kept even if it still overflows, so the
          // loop always makes progress and cannot spin forever on one oversized finding.
          if (endIndex - startIndex == 1 || isSingleLineHeaderFooter)
          {
            _pages.Add(findingsPage);
            _pageCount++;
            break;
          }

          endIndex--;
        }

        //The remaining findings go to the next page
        startIndex = endIndex;
        endIndex = findingCount;
      } while (startIndex < endIndex);
    }

    private DocumentPage BuildPage(int pageNumber)
    {
      EnsureReportAvailable();
      // Indexes straight into the pages built earlier. A page number outside 0 to PageCount-1
      // throws from the list.
      var reportItem = _pages[pageNumber];
      UpdatePageOrientation(reportItem);
      RefreshDataContext(pageNumber, reportItem);
      Visual.Measure(PageSize);
      Visual.Arrange(new Rect(new Point(), PageSize));
      Visual.UpdateLayout();
      var marginRect = new Rect(new Point(), PageSize);
      return new DocumentPage(Visual, PageSize, marginRect, marginRect);
    }

    private void EnsureReportAvailable()
    {
      // A negative page count marks the layout as not built yet. The first access to PageCount or
      // GetPage runs the whole split once, and later calls reuse the cached pages.
      if (_pageCount < 0) BuildReportPage();
    }

    /// <summary>
    /// This function should be only used inside BuildReportPage function
    /// </summary>
    private ImageReportInfoItem UpdatePageByUsingFindings(Int32 findingsStartIndex, Int32 findingsEndIndex, Boolean useImage)
    {
      if (ReportDocument.DataContext is ImageReportInfoItem reportInfo)
      {
        var findings = new List<FindingItem>();

        // The end index is exclusive and is also capped at the number of findings, so passing an
        // end past the list is tolerated.
        for (var index = findingsStartIndex; index < findingsEndIndex && index < reportInfo.Findings.Count; index++)
        {
          findings.Add(reportInfo.Findings[index]);
        }

        var result = new ImageReportInfoItem(findings)
        {
          ExaminationDate = reportInfo.ExaminationDate,
          DoseAreaProduct = reportInfo.DoseAreaProduct,
          ImageProvider = useImage ? reportInfo.ImageProvider : null,
          Title = reportInfo.Title
        };
        return result;
      }

      // A null result here means the DataContext was not an ImageReportInfoItem. BuildReportPage
      // checks this up front before calling.
      return null;
    }

    #endregion

    #region DataContext

    [SuppressMessage("ReSharper", "ExceptionNotDocumented", Justification = "Exception cannot occur due to checks")]
    private void RefreshDataContext(int pageNumber, object newPageDataContext)
    {
      // The header font sizes are refreshed first because the header and footer view models read
      // them. The row heights below depend on those models.
      RefreshHeaderFontSizes();
      var headerContext = CreateHeaderFooterViewModel(ReportDocument.Header, pageNumber, _pageCount);
      var footerContext = CreateHeaderFooterViewModel(ReportDocument.Footer, pageNumber, _pageCount);
      Header.DataContext = headerContext;
      Footer.DataContext = footerContext;
      Content.DataContext = newPageDataContext;
      // When header and footer are disabled, their rows collapse to zero height. Together with the
      // zero reserved space, this gives the content the full page height.
      HeaderRowDefinition.Height = new GridLength(ReportDocument.DisableHeaderFooter ? 0d : headerContext.Settings.Height);
      FooterRowDefinition.Height = new GridLength(ReportDocument.DisableHeaderFooter ? 0d : footerContext.Settings.Height);
      Visual.Width = PageSize.Width;
      Visual.Height = PageSize.Height;
      SetContentContext(PageSize, newPageDataContext);
      // Pending bindings are flushed so the Measure and Arrange calls that follow see the new data
      // context, not the previous page's values.
      ReportHelper.FlushPendingBindingOperations();
    }

    private void SetContentContext(Size pageSize, object contentContext)
    {
      var contentControl = ReportDocument.Content;
      var layoutInfo = new ReportLayoutInfoData();
      var actualFontSize = ReportDocument.FontSize * ScalingStrategy.GetScale(pageSize);
      // A square page counts as Portrait, since only a strictly wider page is treated as
      // Landscape.
      var actualLayoutFormat = pageSize.Width > pageSize.Height
        ? ReportLayoutFormats.Landscape
        : ReportLayoutFormats.Portrait;
      layoutInfo.FontSize = actualFontSize;
      layoutInfo.ActualLayoutFormat = actualLayoutFormat;
      var contentData = new ReportContentData();
      contentData.Context = contentContext;
      contentData.LayoutInfo = layoutInfo;
      contentControl.DataContext = contentData;
    }

    #endregion

    #region Auxiliary

    private Size GetReservedPageSpace(Size desiredPageSize)
    {
      var headerHeight = ReportDocument.DisableHeaderFooter
        ? 0
        : ScalingStrategy.Scale(ReportDocument.Header, desiredPageSize).Height;
      var footerHeight = ReportDocument.DisableHeaderFooter
        ? 0
        : ScalingStrategy.Scale(ReportDocument.Footer, desiredPageSize).Height;
      var padding = ReportDocument.PagePadding;
      var usedWidth = padding.Left + padding.Right;
      // The header and footer are scaled for the requested size, not the current one. This lets a
      // smaller page be rejected before it is stored.
      var usedHeight = padding.Top + padding.Bottom + headerHeight + footerHeight;
      return new Size(usedWidth, usedHeight);
    }

    #endregion
  }
}
