using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using VelnoLin.Presentation.Printing.Contracts;
using PageOrientation = VelnoLin.Presentation.Printing.Contracts.PageOrientation;
using PrintSystemPageOrientation = System.Printing.PageOrientation;

namespace VelnoLin.Presentation.Printing
{
    /// <summary>
    /// A printer of the print system: one print queue, the ticket its driver is set to and the paper size and
    /// orientation chosen for the next job. What the driver supports is read on first use and kept, so the paper
    /// sizes handed out stay the same instances for the printer's lifetime.
    /// </summary>
    internal sealed class QueuePrinter : IPrinter
    {
        private readonly object _sync = new object();
        private readonly PrintQueue _queue;
        private bool _isLoaded;
        private PrintTicket _ticket;
        private List<PaperSize> _supportedPaperSizes;
        private Dictionary<PaperSize, PageMediaSize> _mediaSizes;
        private List<Point> _supportedResolutions;
        private PaperSize _pageSize;
        private PageOrientation _pageOrientation;
        private PrintTicket _ticketForPrinting;

        public QueuePrinter(PrintQueue queue)
        {
            _queue = queue ?? throw new ArgumentNullException(nameof(queue));
            Name = queue.FullName;
        }

        public string Name { get; }

        public PaperSize PageSize
        {
            get
            {
                EnsureLoaded();
                return _pageSize;
            }
            set
            {
                EnsureLoaded();
                _pageSize = PrintRules.FindSupportedPaperSize(_supportedPaperSizes, value);
                _ticketForPrinting = null;
            }
        }

        public IEnumerable<PaperSize> SupportedPaperSizes
        {
            get
            {
                EnsureLoaded();
                return _supportedPaperSizes;
            }
        }

        public PageOrientation PageOrientation
        {
            get
            {
                EnsureLoaded();
                return _pageOrientation;
            }
            set
            {
                EnsureLoaded();
                _pageOrientation = value;
                _ticketForPrinting = null;
            }
        }

        public PageOrientation NativePageOrientation
        {
            get
            {
                EnsureLoaded();
                return ToContractOrientation(_ticket.PageOrientation);
            }
        }

        public Point PageResolution
        {
            get
            {
                EnsureLoaded();
                var resolution = _ticket.PageResolution;
                return PrintRules.PageResolution(resolution?.X, resolution?.Y, _supportedResolutions);
            }
        }

        internal PrintQueue Queue => _queue;

        /// <summary>The ticket the printer driver is set to.</summary>
        internal PrintTicket DriverTicket
        {
            get
            {
                EnsureLoaded();
                return _ticket;
            }
        }

        /// <summary>Takes the ticket the driver's properties dialog confirmed as the driver's own.</summary>
        internal void ApplyDriverTicket(PrintTicket ticket)
        {
            EnsureLoaded();
            lock (_sync)
            {
                _ticket = ticket;
                _ticketForPrinting = null;
            }
        }

        public void FinalizePrintTicketForPrinting(PageOrientation orientation)
        {
            EnsureLoaded();
            _ticketForPrinting = CreateTicket(orientation);
        }

        /// <summary>
        /// The ticket of the next job: the one <see cref="FinalizePrintTicketForPrinting"/> wrote, unless paper size or
        /// orientation changed since; else one with the chosen paper size and orientation.
        /// </summary>
        internal PrintTicket GetTicketForPrinting()
        {
            EnsureLoaded();
            return _ticketForPrinting ?? CreateTicket(_pageOrientation);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The driver's ticket with the chosen paper size and <paramref name="orientation"/>, as the driver validates it.
        /// Orientations the driver has no setting for (automatic, variable, custom) leave the driver's own orientation.
        /// </summary>
        private PrintTicket CreateTicket(PageOrientation orientation)
        {
            var delta = new PrintTicket();
            if (_pageSize != null && _mediaSizes.TryGetValue(_pageSize, out var mediaSize))
            {
                delta.PageMediaSize = mediaSize;
            }

            var printSystemOrientation = ToPrintSystemOrientation(orientation);
            if (printSystemOrientation.HasValue)
            {
                delta.PageOrientation = printSystemOrientation;
            }

            return _queue.MergeAndValidatePrintTicket(_ticket, delta).ValidatedPrintTicket;
        }

        private void EnsureLoaded()
        {
            lock (_sync)
            {
                if (_isLoaded)
                {
                    return;
                }

                var ticket = (_queue.UserPrintTicket ?? _queue.DefaultPrintTicket)?.Clone() ?? new PrintTicket();

                // The imageable area is reported for the ticket's paper in the ticket's orientation; paper sizes are
                // portrait, so it is read for the portrait sheet.
                var portraitTicket = ticket.Clone();
                portraitTicket.PageOrientation = PrintSystemPageOrientation.Portrait;
                var capabilities = _queue.GetPrintCapabilities(portraitTicket);

                var ticketPaperSize = ToPaperSize(ticket.PageMediaSize, Size.Empty, null);
                var referenceSize = ticketPaperSize?.Size ?? Size.Empty;
                var imageableArea = capabilities.PageImageableArea == null
                    ? (Rect?)null
                    : new Rect(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight,
                        capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);

                var supportedPaperSizes = new List<PaperSize>();
                var mediaSizes = new Dictionary<PaperSize, PageMediaSize>();
                foreach (var mediaSize in capabilities.PageMediaSizeCapability)
                {
                    var paperSize = ToPaperSize(mediaSize, referenceSize, imageableArea);
                    if (paperSize == null || mediaSizes.ContainsKey(paperSize))
                    {
                        continue;
                    }

                    supportedPaperSizes.Add(paperSize);
                    mediaSizes.Add(paperSize, mediaSize);
                }

                _ticket = ticket;
                _supportedPaperSizes = supportedPaperSizes;
                _mediaSizes = mediaSizes;
                _supportedResolutions = capabilities.PageResolutionCapability
                    .Where(resolution => resolution.X.HasValue && resolution.Y.HasValue)
                    .Select(resolution => new Point(resolution.X.Value, resolution.Y.Value))
                    .ToList();
                _pageSize = PrintRules.SelectInitialPaperSize(supportedPaperSizes, ticketPaperSize);
                _pageOrientation = ToContractOrientation(ticket.PageOrientation);
                _isLoaded = true;
            }
        }

        /// <summary>A paper size of a media size; null for media the driver reports no size of.</summary>
        private static PaperSize ToPaperSize(PageMediaSize mediaSize, Size referencePaperSize, Rect? referenceImageableArea)
        {
            if (mediaSize?.Width == null || mediaSize.Height == null)
            {
                return null;
            }

            var width = mediaSize.Width.Value;
            var height = mediaSize.Height.Value;
            var mediaSizeName = mediaSize.PageMediaSizeName == null || mediaSize.PageMediaSizeName == PageMediaSizeName.Unknown
                ? null
                : mediaSize.PageMediaSizeName.Value.ToString();
            var printableArea = PrintRules.PrintableArea(new Size(width, height), referencePaperSize, referenceImageableArea);
            return new PaperSize(PrintRules.PaperSizeName(mediaSizeName, width, height), width, height, printableArea);
        }

        private static PageOrientation ToContractOrientation(PrintSystemPageOrientation? orientation)
        {
            switch (orientation)
            {
                case PrintSystemPageOrientation.Portrait:
                    return PageOrientation.Portrait;
                case PrintSystemPageOrientation.Landscape:
                    return PageOrientation.Landscape;
                default:
                    return PageOrientation.Custom;
            }
        }

        private static PrintSystemPageOrientation? ToPrintSystemOrientation(PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.Portrait:
                    return PrintSystemPageOrientation.Portrait;
                case PageOrientation.Landscape:
                    return PrintSystemPageOrientation.Landscape;
                default:
                    return null;
            }
        }
    }
}
