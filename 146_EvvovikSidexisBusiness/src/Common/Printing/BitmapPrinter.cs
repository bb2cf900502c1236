/*
 * Prints a sequence of bitmaps as a fixed document with one page per bitmap, each page sized to
 * the printer's page. The assembled document is first turned into a report by the XPS document
 * creator and then handed to the print service together with the target printer.
 */
using VelnoLin.Presentation.Printing.Contracts;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;

namespace Evvovik.Sidexis.Business.Common.Printing;

public class BitmapPrinter : IBitmapPrinter
{
    private readonly IPrintService _printService;
    private readonly IReportXpsDocumentCreator _reportXpsDocumentCreator;
  
    public BitmapPrinter(IPrintService printService, IReportXpsDocumentCreator reportXpsDocumentCreator, Contracts.Reporting.IReportService reportService)
    {
        _printService = printService;
        _reportXpsDocumentCreator = reportXpsDocumentCreator;
    }

    public void Print(IEnumerable<BitmapSource> pages, IPrinter printer)
    {
        var fixedDocument = new FixedDocument();
        // The paginator uses the printer's page size so that it matches the size given to each
        // FixedPage.
        fixedDocument.DocumentPaginator.PageSize = printer.PageSize;
        foreach (var bitmapSource in pages)
        {
            var pageContent = new PageContent();
            var fixedPage = this.CreateOneFixedPage(bitmapSource, printer.PageSize);
            ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
            fixedDocument.Pages.Add(pageContent);
        }
        // If pages is empty, a document with no pages is still passed to the creator and then to
        // the print service.
        var document = _reportXpsDocumentCreator.CreateReport(fixedDocument);
        _printService.Print(document, printer);
    }

    private FixedPage CreateOneFixedPage(BitmapSource bitmapSource, System.Windows.Size pageSize)
    {
        // A white page set to the printer's width and height, with the bitmap placed at its
        // top-left corner.
        var fixedPage = new FixedPage {Background = System.Windows.Media.Brushes.White};
        fixedPage.Width = pageSize.Width;
        fixedPage.Height = pageSize.Height;
        var image = new System.Windows.Controls.Image()
        {
            Source = bitmapSource
        };
        System.Windows.Documents.FixedPage.SetLeft(image, 0);
        System.Windows.Documents.FixedPage.SetTop(image, 0);
        fixedPage.Children.Add(image);
        return fixedPage;
    }
};
