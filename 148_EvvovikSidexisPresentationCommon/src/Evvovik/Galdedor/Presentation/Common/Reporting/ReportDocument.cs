/*
 * A printable report element that keeps its header, footer and body as dependency properties next
 * to page settings such as padding, reference paper height, font size and layout format. Context
 * flows in one direction: an assignment through IReportDocument or directly to DataContext raises
 * DataContextChanged, and the handler passes the context down to the three parts and then flushes
 * bindings once. ActualLayoutFormat is a separate CLR property that reports changes through
 * INotifyPropertyChanged, not through the dependency property system. Disposing removes the
 * handler, so later context changes stay on this element and are not passed to its parts.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// Wrapper for document used to print and reporting. The <see cref="Content"/> receives a <see cref="ReportContentData"/>
    /// as DataContext that wraps the DataContext of this document; header and footer receive the DataContext directly.
    /// On every DataContext change <see cref="ReportHelper.FlushPendingBindingOperations"/> is called.
    /// On close, use <see cref="Dispose()"/> to detach from DataContext changes.
    /// </summary>
    [ContentProperty("Content")]
    public sealed class ReportDocument : FrameworkContentElement, IDisposable, IDocumentPaginatorSource, INotifyPropertyChanged, IReportDocument
    {
        public ReportDocument()
        {
            // These values are assigned per instance and can be replaced afterwards by markup or
            // callers.
            FontSize = 12d;
            ReferencePaperHeight = 1123.1999999999998;

            // DataContext changes when the containing page is inserted to Reporting engine; adjust children accordingly
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The wrapper property below has only a getter, and nothing in this class assigns the
        /// value, so it reads as the zero vector default.
        /// </summary>
        public static readonly DependencyProperty PageOffsetProperty =
            DependencyProperty.Register(nameof(PageOffset), typeof(Vector), typeof(ReportDocument),
                                        new PropertyMetadata(new Vector(0, 0)));
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(ReportHeader), typeof(ReportDocument), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register(nameof(Footer), typeof(ReportFooter), typeof(ReportDocument), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(FrameworkElement), typeof(ReportDocument), new UIPropertyMetadata(null));
        /// <summary>
        /// LengthConverter turns "1cm" into device independent pixels, 96 / 2.54 ≈ 37.8, and the
        /// Thickness constructor applies that value to all four sides.
        /// </summary>
        public static readonly DependencyProperty PagePaddingProperty =
            DependencyProperty.Register(nameof(PagePadding), typeof(Thickness), typeof(ReportDocument),
                                        new UIPropertyMetadata(new Thickness((double)new LengthConverter().ConvertFrom("1cm"))));
        public static readonly DependencyProperty ReferencePaperHeightProperty =
            DependencyProperty.Register(nameof(ReferencePaperHeight), typeof(double), typeof(ReportDocument), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register(nameof(FontSize), typeof(double), typeof(ReportDocument), new UIPropertyMetadata(null));
        public static readonly DependencyProperty LayoutFormatProperty =
            DependencyProperty.Register(nameof(LayoutFormat), typeof(ReportLayoutFormats), typeof(ReportDocument), new UIPropertyMetadata(null));

        /// <summary>
        /// Set by the first Dispose call, so later calls do nothing.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Backing field for ActualLayoutFormat, which is kept apart from the LayoutFormat
        /// dependency property and can be set only from within the assembly.
        /// </summary>
        private ReportLayoutFormats _actualLayoutFormat;

        /// <summary>
        /// Disable header and footer when <c>True</c>
        /// </summary>
        public bool DisableHeaderFooter { get; set; }

        public ReportLayoutFormats LayoutFormat
        {
            get { return (ReportLayoutFormats)base.GetValue(LayoutFormatProperty); }
            set { base.SetValue(LayoutFormatProperty, value); }
        }

        public ReportLayoutFormats ActualLayoutFormat
        {
            get { return _actualLayoutFormat; }
            internal set
            {
                // Returning early when the value is unchanged means PropertyChanged is raised only
                // for real changes.
                if (value == _actualLayoutFormat) return;
                _actualLayoutFormat = value;
                OnPropertyChanged(nameof(ActualLayoutFormat));
            }
        }


        public Thickness PagePadding
        {
            get { return (Thickness)GetValue(PagePaddingProperty); }
            set { SetValue(PagePaddingProperty, value); }
        }

        public ReportHeader Header
        {
            get { return (ReportHeader)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ReportFooter Footer
        {
            get { return (ReportFooter)GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public FrameworkElement Content
        {
            get { return (FrameworkElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// PaperSize (A4) height in device independent pixels (96 DPI)
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double ReferencePaperHeight
        {
            get { return (double)GetValue(ReferencePaperHeightProperty); }
            set { SetValue(ReferencePaperHeightProperty, value); }
        }

        /// <summary>
        /// Controls the size of the text. Apply different sizes to header/footer/content separately.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// A plain CLR property, so it cannot be a binding target and raises no change
        /// notification.
        /// </summary>
        public object HeaderFooterData { get; set; }

        public Vector PageOffset
        {
            get { return (Vector)GetValue(PageOffsetProperty); }
        }

        /// <summary>
        /// The disposing flag is not read; unhooking the handler is the only cleanup.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                DataContextChanged -= OnDataContextChanged;

                _disposed = true;
            }
        }

        /// <summary>
        /// Content must be set before DataContext is assigned, since it is dereferenced here;
        /// Header and Footer are skipped while not yet set (the paginators still need both).
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new ReportContentData is created on every change, even when the new context is
            // null, so Content never loses its wrapper; its Context property is simply null in
            // that case.
            Content.DataContext = new ReportContentData { Context = DataContext };
            if (Header != null) Header.DataContext = DataContext;
            if (Footer != null) Footer.DataContext = DataContext;
            // Called after all three parts are assigned, so one flush covers them all.
            ReportHelper.FlushPendingBindingOperations();
        }

        /// <seealso cref="ReportDocument.PropertyChanged"/>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private DocumentPaginator _documentPaginator;

        public DocumentPaginator DocumentPaginator
        {
            get { return _documentPaginator; }
            private set
            {
                // The static Equals accepts null on either side, and assigning the same instance
                // again returns early.
                if (Equals(value, _documentPaginator)) return;
                _documentPaginator = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Write-only through the interface. WPF raises DataContextChanged only when the value
        /// actually changes, so assigning the same object again does not rerun
        /// OnDataContextChanged.
        /// </summary>
        object IReportDocument.DataContext
        {
            set { DataContext = value; }
        }
    }
}
