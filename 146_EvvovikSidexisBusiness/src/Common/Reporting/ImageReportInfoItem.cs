using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// Holds one image of a report with its title, examination date, optional dose area product and
    /// findings.
    /// </summary>
    public sealed class ImageReportInfoItem : NotifyPropertyChangedBase
    {
        private readonly ObservableCollection<FindingItem> _findings;
        private string _title;
        /// <summary>
        /// Null means no dose value is available for this image, which is different from a dose of
        /// zero.
        /// </summary>
        private double? _doseAreaProduct;
        private DateTime _examinationDate;
        private ImageProvider _imageProvider;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return _title; }
            set { CompareSetRaiseProperty(ref _title, value, () => Title); }
        }

        /// <summary>
        /// Gets or sets the value for the dose area product.
        /// </summary>
        /// <value>The <see cref="double"/> value for the dose area product.</value>
        public double? DoseAreaProduct
        {
            get { return _doseAreaProduct; }
            set { CompareSetRaiseProperty(ref _doseAreaProduct, value, () => DoseAreaProduct); }
        }

        /// <summary>
        /// Gets or sets the examination date.
        /// </summary>
        /// <value>The examination date.</value>
        public DateTime ExaminationDate
        {
            get { return _examinationDate; }
            set { CompareSetRaiseProperty(ref _examinationDate, value, () => ExaminationDate); }
        }

        /// <summary>
        /// Gets or sets the image provider.
        /// </summary>
        /// <value>The image provider.</value>
        public ImageProvider ImageProvider
        {
            get { return _imageProvider; }
            set { CompareSetRaiseProperty(ref _imageProvider, value, () => ImageProvider); }
        }

        /// <summary>
        /// Returns the live collection, so callers can add or remove findings and bound views see
        /// the change. There is no setter, so the collection itself is never replaced after
        /// construction.
        /// </summary>
        public IList<FindingItem> Findings
        {
            get { return _findings; }
        }

        public ImageReportInfoItem(IEnumerable<FindingItem> findings)
        {
            _title = string.Empty;
            // The given findings are copied into a new collection, so later changes to the source
            // sequence do not show up here. A null sequence makes the ObservableCollection
            // constructor throw.
            _findings = new ObservableCollection<FindingItem>(findings);
        }

        /// <summary>
        /// An item whose image lies at <paramref name="zIndex"/> in the stacking order of its workspace.
        /// </summary>
        public ImageReportInfoItem(IEnumerable<FindingItem> findings, int zIndex)
            : this(findings)
        {
            ZIndex = zIndex;
        }

        /// <summary>
        /// The image's place in the stacking order of its workspace (0 for a single image).
        /// </summary>
        public int ZIndex { get; }
    }
}
