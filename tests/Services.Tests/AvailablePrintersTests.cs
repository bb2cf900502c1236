using System;
using System.IO;
using SIDEXISNG;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The options manager's DICOM printer list (103), saved to printer.xml in its folder.
    /// </summary>
    public class AvailablePrintersTests
    {
        [Fact]
        public void SetPrinterXML_WithInputThatIsNoPrintersDocument_KeepsTheSavedDicomPrinters()
        {
            // A fresh folder per run keeps printer.xml from other runs out of the test.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var printers = new AvailablePrinters(folder, folder, new NullLogger());
                printers.SetPrinterXML("<PRINTERS><Printer name=\"Dicom1\"><PrinterClass>DICOM</PrinterClass></Printer></PRINTERS>");

                // The unclosed element fails to parse. printer.xml must still hold the list saved
                // before the failing call.
                Assert.ThrowsAny<InvalidOperationException>(() => printers.SetPrinterXML("<PRINTERS><Printer"));

                Assert.Contains("Dicom1", File.ReadAllText(Path.Combine(folder, "printer.xml")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
