/*
 * Lays out one report page as a WPF grid of padding rows and columns around a header, content and
 * footer, and picks the page orientation the content should be measured and rendered in.
 * BuildVisual fills the private fields that the protected properties expose, so those properties
 * stay null until it has run. UpdatePageOrientation either takes the document's fixed layout
 * format or measures the content in both orientations, and leaves the content's data context set
 * for the chosen page size. Header and footer heights, fonts and settings are all scaled to the
 * page size by the scaling strategy, and reserved space is padding plus those scaled heights.
 */
namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
    using Evvovik.Sidexis.Business.Common.Reporting;
    using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

    internal abstract partial class ReportPaginator : DocumentPaginator
    {
        /// <summary>
        /// Supplies the style, padding, offset, content, header and footer templates, font size and
        /// layout format used by every method here.
        /// </summary>
        private readonly ReportDocument _reportDocument;

        /// <summary>
        /// Scales header and footer settings to a page size and yields the factor applied to the
        /// document font size.
        /// </summary>
        private readonly ReportScaling _scalingStrategy;
        /// <summary>
        /// Set only by BuildVisual; each call replaces the grid and creates new header and footer
        /// instances.
        /// </summary>
        private Grid _visual;
        private FrameworkElement _header;
        private FrameworkElement _content;
        private FrameworkElement _footer;
        private RowDefinition _footerRowDefinition;
        private RowDefinition _headerRowDefinition;

        protected ReportDocument ReportDocument => _reportDocument;

        protected ReportScaling ScalingStrategy => _scalingStrategy;

        protected Grid Visual => _visual;

        protected FrameworkElement Header => _header;

        protected FrameworkElement Content => _content;

        protected FrameworkElement Footer => _footer;

        protected RowDefinition FooterRowDefinition => _footerRowDefinition;

        protected RowDefinition HeaderRowDefinition => _headerRowDefinition;

        /// <summary>
        /// Builds a five-row, three-column grid: the rows are the top margin, header, content
        /// (star), footer and bottom margin, and the columns are left margin, body (star) and right
        /// margin. The header and footer rows keep their default height here and are exposed so
        /// derived code can size them.
        /// </summary>
        protected void BuildVisual()
        {
            // Runs first so the header template carries the current practice font sizes before
            // CreateHeaderVisual instantiates it.
            RefreshHeaderFontSizes();
            _visual = new Grid {Style = _reportDocument.Style};

            _headerRowDefinition = new RowDefinition();
            _footerRowDefinition = new RowDefinition();

            // First row for margin top
            _visual.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_reportDocument.PagePadding.Top + _reportDocument.PageOffset.Y) });

            // Header
            _visual.RowDefinitions.Add(_headerRowDefinition);

            // Content
            _visual.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });

            // Footer
            _visual.RowDefinitions.Add(_footerRowDefinition);

            // Last row for margin bottom
            _visual.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_reportDocument.PagePadding.Bottom) });

            // Columns for margin left, page body and margin right
            _visual.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_reportDocument.PagePadding.Left + _reportDocument.PageOffset.X) });
            _visual.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            // The offset adds only to the top row and the left column, so the body moves right and
            // down by the offset while the right and bottom margins stay pure padding.
            _visual.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_reportDocument.PagePadding.Right) });

            _header = CreateHeaderVisual();
            // Row indices match the definitions above: header in row 1, content in the star row 2,
            // footer in row 3, all in the body column 1.
            Grid.SetRow(_header, 1);
            Grid.SetColumn(_header, 1);

            _content = _reportDocument.Content;
            Grid.SetRow(_content, 2);
            Grid.SetColumn(_content, 1);

            _footer = CreateFooterVisual();
            Grid.SetRow(_footer, 3);
            Grid.SetColumn(_footer, 1);

            _visual.Children.Add(_header);
            _visual.Children.Add(_content);
            _visual.Children.Add(_footer);
        }

        protected void RefreshHeaderFontSizes()
        {
            // When the header data is of any other type, the header's font sizes are left as they
            // were.
            if (_reportDocument.HeaderFooterData is DefaultHeaderFooterInfo headerInfo)
            {
                _reportDocument.Header.FontSizeSiteInfoRow0 = headerInfo.Practice.FontSizeRow0;
                _reportDocument.Header.FontSizeSiteInfoRow1 = headerInfo.Practice.FontSizeRow1;
                _reportDocument.Header.FontSizeSiteInfoRow2 = headerInfo.Practice.FontSizeRow2;
                _reportDocument.Header.FontSizeSiteInfoRow3 = headerInfo.Practice.FontSizeRow3;
            }
        }

        /// <summary>
        /// Normalizes the current PageSize so that portrait has the short side as width; for
        /// example, 1123x794 gives portrait 794x1123 and landscape 1123x794. The fixed formats only
        /// set PageSize and do not touch the content's data context.
        /// </summary>
        protected void UpdatePageOrientation(object newPageDataContext)
        {
            var portrait = new Size(Math.Min(PageSize.Width, PageSize.Height), Math.Max(PageSize.Width, PageSize.Height));
            var landscape = new Size(portrait.Height, portrait.Width);

            switch (_reportDocument.LayoutFormat)
            {
                case ReportLayoutFormats.Landscape:
                {
                    PageSize = landscape;
                    break;
                }

                case ReportLayoutFormats.Portrait:
                {
                    PageSize = portrait;
                    break;
                }

                default:
                {
                    // Check the content if it fits better in portrait or landscape layout
                    var portraitSpace = PageSizeToContentSize(portrait);
                    var landscapeSpace = PageSizeToContentSize(landscape);
                    var content = _reportDocument.Content;
                    // The context must be set before each Measure, because the content lays out
                    // from the format and font size in its data context. The font is scaled by the
                    // page size, as when the page is rendered, and the content is measured in its
                    // own space. After this branch the context holds the values of the chosen format.
                    SetContentContext(portrait, newPageDataContext);

                    content.Measure(portraitSpace);
                    var verticalSpace = content.DesiredSize;
                    SetContentContext(landscape, newPageDataContext);

                    content.Measure(landscapeSpace);

                    var horizontalSpace = content.DesiredSize;

                    // Compares the areas of the desired sizes, with ties going to landscape. For
                    // example, portrait 500x1000 (500000) against landscape 900x500 (450000) picks
                    // portrait.
                    PageSize = (verticalSpace.Width * verticalSpace.Height > horizontalSpace.Width * horizontalSpace.Height) ? portrait : landscape;
                    // Needed because the last measure left the landscape context in place, which
                    // would be wrong when portrait wins.
                    SetContentContext(PageSize, newPageDataContext);

                    break;
                }
            }
        }

        /// <summary>
        /// pageNumber is zero-based and is shown one-based, so index 0 of 3 pages displays as 1 of
        /// 3. Data is null when the document's header and footer data is not a
        /// DefaultHeaderFooterInfo, and the cast of the scaled result throws if Scale returns
        /// another type.
        /// </summary>
        protected HeaderFooterViewModel CreateHeaderFooterViewModel(HeaderFooterBase info, int pageNumber, int pageCount)
        {
            var settings = (HeaderFooterSettings)_scalingStrategy.Scale(info, PageSize);

            var vm = new HeaderFooterViewModel
            {
                Data = _reportDocument.HeaderFooterData as DefaultHeaderFooterInfo,
                Settings = settings,
                PageNumber = pageNumber + 1,
                PageCount = pageCount
            };
            return vm;
        }

        private FrameworkElement CreateHeaderVisual()
        {
            return _reportDocument.Header.CreateInstance();
        }

        private FrameworkElement CreateFooterVisual()
        {
            return _reportDocument.Footer.CreateInstance();
        }

        /// <summary>
        /// Width greater than height means landscape, so a square page counts as portrait. The font
        /// size is the document size times the page scale; for example, 10 at scale 1.2 gives 12.
        /// </summary>
        private void SetContentContext(Size pageSize, object contentContext)
        {
            _reportDocument.Content.DataContext =
                new ReportContentData
                {
                    Context = contentContext,
                    LayoutInfo = new ReportLayoutInfoData
                    {
                        ActualLayoutFormat = pageSize.Width > pageSize.Height
                            ? ReportLayoutFormats.Landscape
                            : ReportLayoutFormats.Portrait,
                        FontSize = _reportDocument.FontSize * _scalingStrategy.GetScale(pageSize)
                    }
                };
        }

        private Size PageSizeToContentSize(Size pageSize)
        {
            // Subtracting the reserved space leaves the area the content row gets: a 794x1123 page
            // with a reservation of 80x210 leaves 714x913 for the content.
            var reservedSpace = GetReservedPageSpace(pageSize);
            return new Size(pageSize.Width - reservedSpace.Width, pageSize.Height - reservedSpace.Height);
        }

        /// <summary>
        /// Horizontal reserve is left plus right padding, and vertical reserve is top plus bottom
        /// padding plus the scaled header and footer heights, both zero when header and footer are
        /// disabled. PageOffset is not counted, so the padding of 40 per side with a header of 60
        /// and a footer of 30 reserves 80 by 210.
        /// </summary>
        private Size GetReservedPageSpace(Size desiredPageSize)
        {
            var margins = _reportDocument.PagePadding;
            var headerAdditionalHeight = _reportDocument.DisableHeaderFooter
                                             ? 0.0
                                             : ((HeaderFooterSettings)_scalingStrategy.Scale(
                                                     _reportDocument.Header,
                                                     desiredPageSize)).Height;
            var footerAdditionalHeight = _reportDocument.DisableHeaderFooter
                                             ? 0.0
                                             : ((HeaderFooterSettings)_scalingStrategy.Scale(_reportDocument.Footer, desiredPageSize)).Height;
            return new Size(margins.Left + margins.Right, margins.Top + margins.Bottom + headerAdditionalHeight + footerAdditionalHeight);
        }
    }
}
