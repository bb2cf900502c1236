using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
	/// <summary>
	/// Always reports exactly one page; GetPage lays out the whole workspace onto it.
	/// </summary>
	internal sealed class WorkspacePaginator : ReportPaginator
	{
		private Size _pageSize;

		public WorkspacePaginator(ReportDocument reportDocument, ReportScaling scalingStrategy) : base(reportDocument, scalingStrategy)
		{
		}

		public override bool IsPageCountValid => true;

		public override int PageCount => 1;

		public override Size PageSize
        {
			get
            {
				return _pageSize;
            }
			set
            {
				// Reserved space depends on the incoming size because header and footer heights
				// are scaled for it; the check runs before assignment, so a rejected size leaves
				// the old one in place.
				Size reservedPageSpace = this.GetReservedPageSpace(value);
				if (value.Width < reservedPageSpace.Width)
				{
					throw new ReportPageTooSmallException();
				}
				if (value.Height < reservedPageSpace.Height)
				{
					throw new ReportPageTooSmallException();
				}
				_pageSize = value;
			}//set
		}//PageSize

		public override IDocumentPaginatorSource Source => this.ReportDocument;

		public override DocumentPage GetPage(int pageNumber)
		{
			return this.BuildPage(pageNumber);
		}//GetPage

		private DocumentPage BuildPage(int pageNumber)
		{
			//Update the page size according to the desired orientation
			this.UpdatePageOrientation();
			//Assign the content to the visual tree
			this.RefreshDataContext(pageNumber);
			//Prepare our visual so measurements take the right page size into account
			base.Visual.Measure(this.PageSize);
			// Arranged at the full page size from the origin, matching the fixed Width and Height
			// set on the visual.
			base.Visual.Arrange(new Rect(default(Point), this.PageSize));
			base.Visual.UpdateLayout();
			Rect bounds = new Rect(default(Point), this.PageSize);
			//Return the page
			return new DocumentPage(base.Visual, this.PageSize, bounds, bounds);
		}//BuildPage

		private void RefreshDataContext(int pageNumber)
		{
			// Header fonts are refreshed before the view models are built, so the header and
			// footer settings reflect the current size.
			this.RefreshHeaderFontSizes();
			HeaderFooterViewModel headerData = base.CreateHeaderFooterViewModel(this.ReportDocument.Header, pageNumber, this.PageCount);
			HeaderFooterViewModel footerData = base.CreateHeaderFooterViewModel(this.ReportDocument.Footer, pageNumber, this.PageCount);
			//Set the data context of flow documents header to its page representation
			this.Header.DataContext = headerData;
			//Set the data context of flow documents footer to its page representation
			this.Footer.DataContext = footerData;
			//Collapse header/footer rows if they are disabled
			this.HeaderRowDefinition.Height = new GridLength(this.ReportDocument.DisableHeaderFooter ? 0.0 : headerData.Settings.Height);
			this.FooterRowDefinition.Height = new GridLength(this.ReportDocument.DisableHeaderFooter ? 0.0 : footerData.Settings.Height);
			//Set the page's width and height
			this.Visual.Width = this.PageSize.Width;
			this.Visual.Height = this.PageSize.Height;
			//Set the page's content data context for the page size
			this.SetContentContext(this.PageSize);

			// Pending bindings are flushed so the data contexts set above take effect before the
			// page is measured.
			ReportHelper.FlushPendingBindingOperations();
		}//RefreshDataContext

		private void UpdatePageOrientation()
		{
			//Desired page size with currently set orientation
			Size portraitPageSize = new Size(Math.Min(
				this.PageSize.Width, 
				this.PageSize.Height),
				Math.Max(
				this.PageSize.Width,
				this.PageSize.Height)
			);
			//Page size with opposing orientation
			Size landscapePageSize = new Size(portraitPageSize.Height, portraitPageSize.Width);
			//Desired content size, used for text layout checks
			Size portraitContentSize = this.PageSizeToContentSize(portraitPageSize);
			//Content size with opposing orientation, used for text layout checks
			Size landscapeContentSize = this.PageSizeToContentSize(landscapePageSize);
			//Get report layout format selection by user
			ReportLayoutFormats layoutFormat = this.ReportDocument.LayoutFormat;
			if (layoutFormat != ReportLayoutFormats.Portrait)
			{
				if (layoutFormat != ReportLayoutFormats.Landscape)
				{
					FrameworkElement content = this.ReportDocument.Content;
					//Temporarily switch portrait/landscape orientation and check if the text layout changes...
					//Assign data context for portrait size content (font scaled by the page size, as when rendered)
					this.SetContentContext(portraitPageSize);
					// Measure runs right after each context swap so DesiredSize reflects the font
					// scale of that orientation.
					content.Measure(portraitContentSize);
					Size portraitDesiredSize = content.DesiredSize;
					//Assign data context for landscape size content
					this.SetContentContext(landscapePageSize);
					content.Measure(landscapeContentSize);
					Size landscapeDesiredSize = content.DesiredSize;
					//If portrait size yields larger text surface: Use that. Otherwise use landscape.
					this.PageSize = ((portraitDesiredSize.Width * portraitDesiredSize.Height > landscapeDesiredSize.Width * landscapeDesiredSize.Height) ? portraitPageSize : landscapePageSize);
				}
				else
				{
					this.PageSize = landscapePageSize;
				}
			}//Landscape
			else
			{
				this.PageSize = portraitPageSize;
			}//Portrait
		}//UpdatePageOrientation

		private void SetContentContext(Size pageSize)
		{
			object context = this.ReportDocument.Content;

			Func<ReportLayoutInfoData> scalingDiscriminator = delegate()
			{
				//Create new layout info
				return new ReportLayoutInfoData
				{
					//Scale the font according to the scaling strategy
					FontSize = this.ReportDocument.FontSize * this.ScalingStrategy.GetScale(pageSize),
					//Display portait layout if the requested page size signalizes portrait format
					ActualLayoutFormat = ((pageSize.Width > pageSize.Height) ? ReportLayoutFormats.Landscape : ReportLayoutFormats.Portrait)
				};
			};
			//Wrap the document's data context together with the layout info
			context = new ReportContentData
			{
				Context = this.ReportDocument.DataContext,
				LayoutInfo = scalingDiscriminator()
			};

			this.ReportDocument.Content.DataContext = context;
		}//SetContentContext

		private Size PageSizeToContentSize(Size pageSize)
		{
            Size reservedPageSpace = GetReservedPageSpace(pageSize);
			// Either dimension can go negative when the reserved space exceeds the page; no check
			// is made here.
			return new Size(pageSize.Width - reservedPageSpace.Width, pageSize.Height - reservedPageSpace.Height);
		}//PageSizeToContentSize

		private Size GetReservedPageSpace(Size desiredPageSize)
		{
			//Apply page padding
			Thickness pagePadding = this.ReportDocument.PagePadding;
			double headerHeight;
			if (!this.ReportDocument.DisableHeaderFooter)
			{
				headerHeight = this.ScalingStrategy.Scale(this.ReportDocument.Header, desiredPageSize).Height;
			}
			else
			{
				headerHeight = 0.0;
			}
			double footerHeight;
			if (!this.ReportDocument.DisableHeaderFooter)
			{
				footerHeight = this.ScalingStrategy.Scale(this.ReportDocument.Footer, desiredPageSize).Height;
			}
			else
			{
				footerHeight = 0.0;
			}
			double width = pagePadding.Left + pagePadding.Right;
			// Header and footer only take vertical space; width reserves horizontal padding alone.
			// E.g. padding 20 on each side with a 40 header and 30 footer reserves 40x110.
			double height = pagePadding.Top + pagePadding.Bottom + headerHeight + footerHeight;

			return new Size(width, height);
		}//GetReservedPageSpace
	}
}
