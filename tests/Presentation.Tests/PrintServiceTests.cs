using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Presentation.Printing;
using VelnoLin.Presentation.Printing.Contracts;
using Xunit;

namespace Presentation.Tests
{
    public class PrintServiceTests
    {
        /// <summary>
        /// Sizes in WPF units of 1/96 inch: 793.7 / 96 * 25.4 ≈ 210 mm and 1122.5 / 96 * 25.4 ≈ 297
        /// mm.
        /// </summary>
        private static readonly PaperSize A4 = new PaperSize("ISOA4", 793.7, 1122.5);
        private static readonly PaperSize Letter = new PaperSize("NorthAmericaLetter", 816, 1056);

        [Fact]
        public void PaperSizeSetting_HandsOutThePrintersOwnInstance_AndRejectsWhatItDoesNotSupport()
        {
            var supported = new[] { Letter, A4 };

            // An equal but separate instance; the instance from the supported list is what comes
            // back.
            var chosen = PrintRules.FindSupportedPaperSize(supported, new PaperSize("ISOA4", 793.7, 1122.5));

            Assert.Same(A4, chosen);
            Assert.Throws<ArgumentException>(() => PrintRules.FindSupportedPaperSize(supported, new PaperSize("ISOA3", 1122.5, 1587.4)));
            Assert.Throws<ArgumentNullException>(() => PrintRules.FindSupportedPaperSize(supported, null));
        }

        [Fact]
        public void InitialPaperSize_IsTheTicketsSize_ElseOneOfItsName_ElseTheFirst()
        {
            // Same name as A4 but a different size.
            var a4Variant = new PaperSize("ISOA4", 793.0, 1122.0);
            var supported = new[] { Letter, a4Variant, A4 };

            Assert.Same(A4, PrintRules.SelectInitialPaperSize(supported, new PaperSize("ISOA4", 793.7, 1122.5)));
            // No exact match, so the first supported size with the same name is chosen.
            Assert.Same(a4Variant, PrintRules.SelectInitialPaperSize(supported, new PaperSize("ISOA4", 790, 1120)));
            Assert.Same(Letter, PrintRules.SelectInitialPaperSize(supported, new PaperSize("ISOA5", 559.4, 793.7)));
            Assert.Same(Letter, PrintRules.SelectInitialPaperSize(supported, null));
            // No supported sizes gives null, even with a ticket size.
            Assert.Null(PrintRules.SelectInitialPaperSize(new PaperSize[0], A4));
        }

        [Fact]
        public void PrintableArea_KeepsTheMarginsOfTheTicketsPaper_ForEveryPaper()
        {
            // Letter with 24 units left/top and 12 units right/bottom unprintable.
            var imageable = new Rect(24, 24, 816 - 36, 1056 - 36);

            // The ticket paper's margins are 36 in total per axis, so A4 becomes 757.7 x 1086.5.
            Assert.Equal(new Size(793.7 - 36, 1122.5 - 36), PrintRules.PrintableArea(A4.Size, Letter.Size, imageable));
            // Paper smaller than the margins clamps to zero rather than going negative.
            Assert.Equal(new Size(0, 0), PrintRules.PrintableArea(new Size(30, 30), Letter.Size, imageable));
            // Without an imageable area, the whole paper is printable.
            Assert.Equal(A4.Size, PrintRules.PrintableArea(A4.Size, Letter.Size, null));
        }

        [Fact]
        public void PageResolution_FillsAnAxisTheTicketLeavesOpen_ElseTakesTheFinestSupported()
        {
            var supported = new[] { new Point(300, 300), new Point(600, 1200), new Point(1200, 300) };

            Assert.Equal(new Point(600, 1200), PrintRules.PageResolution(600, 1200, supported));
            // Only the height is given, and the width takes the same value: 600 x 600.
            Assert.Equal(new Point(600, 600), PrintRules.PageResolution(null, 600, supported));
            // The finest is the one whose coarser axis is the finest: 600 x 1200 rather than 1200 x 300.
            Assert.Equal(new Point(600, 1200), PrintRules.PageResolution(null, null, supported));
            // With no supported resolutions, the result is 96 x 96.
            Assert.Equal(new Point(96, 96), PrintRules.PageResolution(null, null, new Point[0]));
        }

        [Fact]
        public void PaperSizeName_IsTheMediaName_ElseTheSizeInMillimetres()
        {
            Assert.Equal("ISOA4", PrintRules.PaperSizeName("ISOA4", 793.7, 1122.5));
            Assert.Equal("210 x 297 mm", PrintRules.PaperSizeName(null, 793.7, 1122.5));
        }

        [Fact]
        public void CurrentPrinter_StartsAsTheDefaultPrinter_MatchedByNameWithoutCase()
        {
            var printers = new List<IPrinter> { new NamedPrinter(@"\\server\Office"), new NamedPrinter("Reception") };

            // The name matches regardless of case.
            Assert.Same(printers[1], PrintRules.SelectDefaultPrinter(printers, "RECEPTION"));
            Assert.Null(PrintRules.SelectDefaultPrinter(printers, null));
            // A default printer that is not in the list gives null.
            Assert.Null(PrintRules.SelectDefaultPrinter(printers, "Removed printer"));
        }

        /// <summary>
        /// Minimal printer for the default-printer lookup, which matches on Name.
        /// </summary>
        private sealed class NamedPrinter : IPrinter
        {
            public NamedPrinter(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public PaperSize PageSize { get; set; }

            public IEnumerable<PaperSize> SupportedPaperSizes => new PaperSize[0];

            public PageOrientation PageOrientation { get; set; }

            public PageOrientation NativePageOrientation => PageOrientation.Portrait;

            public Point PageResolution => new Point(96, 96);

            public void FinalizePrintTicketForPrinting(PageOrientation orientation)
            {
            }
        }
    }
}
