/*
 * Produces an XML listing of printers for callers: the machine's local print queues, read from the
 * Windows print system through System.Printing, followed by DICOM printer entries persisted in
 * printer.xml inside the DICOM folder. The DICOM entries are held in a static cache shared by
 * every instance; each constructor call reloads it from the file, and SetPrinterXML rewrites both
 * file and cache. GetPrinterXML converts each local queue into a Printer with its paper sizes,
 * appends the cached DICOM entries and serializes the combined array under a PRINTERS root.
 */
namespace SIDEXISNG
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Text;
    using System.Xml.Serialization;

    using VelnoLin.Fundamentals.Logging.Contracts;

    using ILogger = VelnoLin.Fundamentals.Logging.Contracts.ILogger;

    public class AvailablePrinters
    {
        #region Fields

        /// <summary>
        /// Static, so the last constructor or SetPrinterXML call on any instance decides what every
        /// instance returns.
        /// </summary>
        private static Printer[] _dicomNodesCache;

        private readonly XmlSerializer _serializer;

        private readonly string _dicomFile;

        private readonly XmlSerializerNamespaces _xmlNamespaces;

        private readonly ILogger _logger;

        #endregion Fields

        #region Constructors and Destructors

        public AvailablePrinters(string localPrinterFileFolder, string dicomPrinterFileFolder, ILogger logger)
        {
            // The local folder is only checked for existence here.
            if (localPrinterFileFolder == null || !Directory.Exists(localPrinterFileFolder))
            {
                throw new ArgumentException("localPrinterFileFolder");
            }

            if (dicomPrinterFileFolder == null || !Directory.Exists(dicomPrinterFileFolder))
            {
                throw new ArgumentException("dicomPrinterFileFolder");
            }

            _serializer = new XmlSerializer(typeof(Printer[]), new XmlRootAttribute("PRINTERS"));
            _dicomFile = Path.Combine(dicomPrinterFileFolder, "printer.xml");
            _xmlNamespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops XmlSerializer from writing the
            // xmlns:xsi and xmlns:xsd declarations on the root.
            _xmlNamespaces.Add(string.Empty, string.Empty);
            _logger = logger;
            if (File.Exists(_dicomFile))
            {
                try
                {
                    using (var stream = File.OpenRead(_dicomFile))
                    {
                        _dicomNodesCache = (Printer[])_serializer.Deserialize(stream);
                    }
                }
                catch
                {
                    // An unreadable file is deleted and not rewritten until SetPrinterXML runs; if
                    // the delete throws, the exception leaves the constructor.
                    File.Delete(_dicomFile);
                    _dicomNodesCache = new Printer[0];
                }
            }
            else
            {
                _dicomNodesCache = new Printer[0];
            }
        }

        #endregion

        #region Public Methods and Operators

        public string GetPrinterXML()
        {
            // Returned unchanged when anything below throws, so a failure drops the DICOM entries
            // as well as the local ones.
            var xmlOutput = "<PRINTERS/>";
            try
            {
                var printServer = new LocalPrintServer();

                // ToList queries every queue's capabilities immediately, inside the try.
                var localPrinters = printServer.GetPrintQueues().Select(
                    printQueue => BuildPrinterFromQueue(printQueue, printServer.DefaultPrintQueue.Name)).ToList();

                // Local queues come first, DICOM entries after them.
                var availablePrinters = localPrinters.Concat(_dicomNodesCache).ToArray();

                var memoryStream = new MemoryStream();
                // Encoding.UTF8 writes a byte-order mark; the StreamReader below detects and
                // strips it.
                var streamWriter = new StreamWriter(memoryStream, Encoding.UTF8);
                _serializer.Serialize(streamWriter, availablePrinters, _xmlNamespaces);

                // Serializing leaves the position at the end, so without this rewind ReadToEnd
                // would return an empty string.
                memoryStream.Position = 0;
                var streamReader = new StreamReader(memoryStream);
                xmlOutput = streamReader.ReadToEnd();
            }
            catch (Exception e)
            {
                _logger.Warn(
                    "Printing service seems to be unavailable. Using AvailablePrinters with limited functionality.",
                    e);
            }
            return xmlOutput;
        }

        /// <summary>
        /// The input is parsed before the file is opened with FileMode.Create and truncated.
        /// </summary>
        public void SetPrinterXML(string inputXml)
        {
            // Malformed input throws here, before FileMode.Create truncates the file, so file and
            // cache keep their old contents.
            var printers = string.IsNullOrEmpty(inputXml)
                               ? null
                               : (Printer[])_serializer.Deserialize(new StringReader(inputXml));
            using (var fileStream = (FileStream)File.Open(_dicomFile, FileMode.Create))
            {
                if (string.IsNullOrEmpty(inputXml))
                {
                    _serializer.Serialize(fileStream, new Printer[0], _xmlNamespaces);
                    _dicomNodesCache = new Printer[0];
                    return;
                }
                // Ordinal, case-sensitive match; any other class, such as local printers echoed
                // back from GetPrinterXML, is dropped and never stored.
                var dicomPrinters = printers.Where(printer => printer.PrinterClass == "DICOM").ToArray();
                _serializer.Serialize(fileStream, dicomPrinters, _xmlNamespaces);
                // The cache changes only after serialization succeeds; a throw during the write
                // leaves a truncated file while the cache keeps its old entries.
                _dicomNodesCache = dicomPrinters;
            }
        }

        #endregion

        #region Methods

        private static Printer BuildPrinterFromQueue(PrintQueue printQueue, string defaultQueueName)
        {
            var capabilities = printQueue.GetPrintCapabilities();

            // A printer counts as colour when any listed output colour is Color.
            return new Printer
                       {
                           Name = printQueue.Name,
                           Port = printQueue.QueuePort.Name,
                           ColorPrinter =
                               capabilities.OutputColorCapability.Contains(OutputColor.Color),
                           DefaultPrinter =
                               printQueue.Name == defaultQueueName,
                           PaperSizes =

                               capabilities.PageMediaSizeCapability.Select(
                                   pageMediaSize =>
                                   BuildPageSizeFromPageMediaSize(pageMediaSize, capabilities.PageImageableArea))
                               .ToArray()
                       };
        }

        /// <summary>
        /// Every paper size gets the same origin, taken from the printer's single imageable area
        /// rather than from the size itself.
        /// </summary>
        private static PaperSize BuildPageSizeFromPageMediaSize(PageMediaSize pageMediaSize, PageImageableArea pageImageableArea)
        {
            return new PaperSize
                       {
                           Descriptor = ExtractDescription(pageMediaSize.PageMediaSizeName),
                           Height = ExtractSize(pageMediaSize.Height).ToString(CultureInfo.InvariantCulture),
                           Width = ExtractSize(pageMediaSize.Width).ToString(CultureInfo.InvariantCulture),
                           Kind = "0",
                           PrintableArea = new PrintableArea
                                               {
                                                   Location = new System.Windows.Point(
                                                       ExtractSize(pageImageableArea.OriginWidth),
                                                       ExtractSize(pageImageableArea.OriginHeight))
                                               }
                       };
        }

        /// <summary>
        /// A missing name yields an empty descriptor instead of a lookup.
        /// </summary>
        private static string ExtractDescription(PageMediaSizeName? input)
        {
            if (!input.HasValue)
            {
                return string.Empty;
            }

            return PageMediaSizeNameDescriptions.GetDescription(input.Value);
        }

        private static int ExtractSize(double? input)
        {
            if (!input.HasValue)
            {
                return 0;
            }

            // System.Printing measures in 1/96 inch, so dividing by 96 then multiplying by 100
            // gives hundredths of an inch: an A4 width of 793.7 becomes 826.8, rounded to 827.
            // Math.Round uses banker's rounding, so a value such as 82.5 becomes 82. A null size
            // becomes 0.
            return (int)Math.Round(input.Value / 96 * 100);
        }

        #endregion
    }
}
