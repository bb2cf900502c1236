using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using VelnoLin.Presentation.Printing.Contracts;

namespace VelnoLin.Presentation.Printing
{
    /// <summary>
    /// Writes documents into XPS documents held in memory. Each one is registered in the package store under its own
    /// URI, so its fixed document sequence can be shown; closing the XPS document unregisters it and frees its memory.
    /// </summary>
    public sealed class ReportXpsDocumentCreator : IReportXpsDocumentCreator
    {
        public XpsDocument CreateReport(IDocumentPaginatorSource document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            return CreateReport(document.DocumentPaginator);
        }

        public XpsDocument CreateReport(DocumentPaginator documentPaginator)
        {
            if (documentPaginator == null)
            {
                throw new ArgumentNullException(nameof(documentPaginator));
            }

            var stream = new MemoryStream();
            var package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            var packageUri = new Uri("pack://report" + Guid.NewGuid().ToString("N") + ".xps");
            PackageStore.AddPackage(packageUri, package);
            var document = new InMemoryXpsDocument(package, packageUri, stream);
            try
            {
                XpsDocument.CreateXpsDocumentWriter(document).Write(documentPaginator);
            }
            catch
            {
                document.Close();
                throw;
            }

            return document;
        }

        /// <summary>An XPS document in a package of its own in memory, released with the document.</summary>
        private sealed class InMemoryXpsDocument : XpsDocument
        {
            private readonly Package _package;
            private readonly Uri _packageUri;
            private readonly Stream _stream;
            private bool _isReleased;

            public InMemoryXpsDocument(Package package, Uri packageUri, Stream stream)
                : base(package, CompressionOption.SuperFast, packageUri.AbsoluteUri)
            {
                _package = package;
                _packageUri = packageUri;
                _stream = stream;
            }

            protected override void Dispose(bool disposing)
            {
                try
                {
                    base.Dispose(disposing);
                }
                finally
                {
                    if (disposing && !_isReleased)
                    {
                        _isReleased = true;
                        PackageStore.RemovePackage(_packageUri);
                        _package.Close();
                        _stream.Dispose();
                    }
                }
            }
        }
    }
}
