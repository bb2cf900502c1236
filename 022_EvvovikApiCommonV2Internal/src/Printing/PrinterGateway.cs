/*
 * Lists and drives printers from two sources: the general print service, whose printers are tagged
 * Paper, and the DICOM print service, whose printers are tagged DICOM. Each source printer is
 * translated into the public Printer type with its resolution, current and supported paper sizes,
 * orientation and type. Print routes on that type, looking up a print plugin of the same name for
 * DICOM and a print-service printer of the same name otherwise. For paper printing, the shared
 * printer object is given the requested orientation and paper size, printed on through the bitmap
 * printer, and then set back to its previous settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.Common.V2.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Export;
using OwsBitmapSource = VelnoLin.Tools.Extensions.Media.OwsBitmapSource;
using PageOrientation = VelnoLin.Presentation.Printing.Contracts.PageOrientation;
using PaperSize = VelnoLin.Presentation.Printing.Contracts.PaperSize;

namespace Evvovik.Api.Common.V2.Internal.Printing
{
    internal class PrinterGateway : IPrinterGateway
    {
        private readonly IPrintService _printService;
        private readonly ISidicomPrintService _sidicomPrintService;
        /// <summary>
        /// Supplies the print plugins used for DICOM output, while the bitmap printer below renders
        /// pages on print-service printers.
        /// </summary>
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly IBitmapPrinter _bitmapPrinter;

        public PrinterGateway(IPrintService printService, ISidicomPrintService sidicomPrintService, IExportPluginsFactory exportPluginsFactory, IBitmapPrinter bitmapPrinter)
        {
            _printService = printService;
            _sidicomPrintService = sidicomPrintService;
            _exportPluginsFactory = exportPluginsFactory;
            _bitmapPrinter = bitmapPrinter;
        }

        /// <summary>
        /// Paper printers come first, then DICOM ones. Select and Concat are deferred, so both
        /// services are queried each time the result is enumerated, not when this method returns.
        /// </summary>
        public IEnumerable<Printer> GetAvailablePrinters()
        {
            var windowsPrinter = GetWindowsPrinters();
            var sidicomPrinter = GetSidicomPrinters();

            return windowsPrinter.Concat(sidicomPrinter);
        }

        public void Print(IEnumerable<BitmapSource> pages, Printer printer)
        {
            // Only the DICOM type goes to a plugin; Paper or any other value takes the
            // print-service path.
            if (printer.PrinterType == PrinterType.DICOM)
            {
                PrintOnDicomPrintPlugin(pages, printer);
            }
            else
            {
                PrintOnWindowsPrinter(pages, printer);
            }
        }

        private void PrintOnWindowsPrinter(IEnumerable<BitmapSource> pages, Printer printer)
        {
            // The match uses exact, case-sensitive name equality and takes the first hit. An
            // unknown name throws ArgumentException before any printer setting is touched.
            var owsPrinter = _printService.AvailablePrinters.FirstOrDefault(tmpPrinter => tmpPrinter.Name == printer.Name);

            if (owsPrinter == null)
            {
                throw new ArgumentException($"The windows printer '{printer.Name}' to print on was not found.");
            }
            
            // Both settings are captured before they are overwritten, so the shared printer object
            // can be returned to its earlier state once the pages are printed.
            var pre_print_pageOrientation = owsPrinter.PageOrientation;
            var pre_print_paperSize = owsPrinter.PageSize;
            owsPrinter.PageOrientation = printer.PageOrientation.ToOwsPageOrientation();
            owsPrinter.PageSize = GetOwsPaperSize(printer.CurrentPaperSize, owsPrinter.SupportedPaperSizes); 
            _bitmapPrinter.Print(pages, owsPrinter);
            owsPrinter.PageOrientation = pre_print_pageOrientation;
            owsPrinter.PageSize = pre_print_paperSize;
        }
        
        /// <summary>
        /// Picks the printer's own paper size whose Name equals the requested one; width, height
        /// and printable area are not compared. A request named A4 therefore takes the printer's A4
        /// entry, even if the requested dimensions differ.
        /// </summary>
        private static PaperSize GetOwsPaperSize(Evvovik.Api.Common.V2.Printing.PaperSize requestedPaperSize, IEnumerable<PaperSize> supportedPaperSizes)
        {
            var owsPaperSize = supportedPaperSizes.FirstOrDefault(ps => ps.Name == requestedPaperSize.Name);

            if (owsPaperSize == null)
            {
                throw new ArgumentException($"The paper size '{requestedPaperSize.Name}' that you requested is not supported by this printer.");
            }

            return owsPaperSize;
        }

        private void PrintOnDicomPrintPlugin(IEnumerable<BitmapSource> pages, Printer printer)
        {
            // Plugins are matched by exact name among those returned by the export factory, and
            // the first match is used.
            var plugin = _exportPluginsFactory.GetPrintPlugins().FirstOrDefault(p => p.Name == printer.Name);

            if (plugin == null)
            {
                throw new ArgumentException($"The sidicom print plugin '{printer.Name}' to perform the dicom print was not found.");
            }

            // Each page is wrapped with its physical pixel size in X and Y, so the raster image
            // keeps its physical scale. The Select is lazy, so the conversion happens as the
            // plugin reads the pages.
            plugin.Print(pages.Select(p => new OwsBitmapSource(p, p.GetPhysicalPixelSizeX(), p.GetPhysicalPixelSizeY()).ToOwsRasterImage()));
        }
        
        private IEnumerable<Printer> GetWindowsPrinters()
        {
            return _printService.AvailablePrinters
                .Select(OwsPrinterToApi);
        }

        private static Printer OwsPrinterToApi(IPrinter owsPrinter)
        {
            // The resolution's X and Y become a Size, and the current and every supported page
            // size are copied into API PaperSize values. PrinterType.Paper sends later prints back
            // to PrintOnWindowsPrinter.
            return new Printer(
                owsPrinter.Name,
                new System.Windows.Size(owsPrinter.PageResolution.X, owsPrinter.PageResolution.Y),
                new Evvovik.Api.Common.V2.Printing.PaperSize(owsPrinter.PageSize.Name, new System.Windows.Size(owsPrinter.PageSize.Width, owsPrinter.PageSize.Height), owsPrinter.PageSize.PrintableArea),
                owsPrinter.SupportedPaperSizes.Select(
                    paperSize => new Evvovik.Api.Common.V2.Printing.PaperSize(paperSize.Name, new System.Windows.Size(paperSize.Width, paperSize.Height), paperSize.PrintableArea)),
                owsPrinter.PageOrientation.ToApiPageOrientation(),
                PrinterType.Paper);
        }

        private IEnumerable<Printer> GetSidicomPrinters()
        {
            return _sidicomPrintService.AvailablePrinters
                .Select(SidicomPrinterToApi);
        }

        private static Printer SidicomPrinterToApi(SidicomPrinter sidicomPrinter)
        {
            // The resolution and paper sizes already have the needed shape and pass straight
            // through. PrinterType.DICOM sends later prints to PrintOnDicomPrintPlugin.
            return new Printer(
                sidicomPrinter.Name,
                sidicomPrinter.PageResolution,
                new Evvovik.Api.Common.V2.Printing.PaperSize(sidicomPrinter.CurrentPaperSize.Name, sidicomPrinter.CurrentPaperSize.Size, sidicomPrinter.CurrentPaperSize.PrintableArea),
                sidicomPrinter.SupportedPaperSizes.Select(s => new Evvovik.Api.Common.V2.Printing.PaperSize(s.Name, s.Size, s.PrintableArea)),
                sidicomPrinter.PageOrientation.ToApiPageOrientation(), 
                PrinterType.DICOM);
        }
    }
}
