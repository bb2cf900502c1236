using System;
using VelnoLin.Presentation.Common;
using Evvovik.Sidexis.Services.Common.Contracts;

namespace Evvovik.RawDataEraser.Client
{
    /// <summary>
    /// view model for raw data category datagrams
    /// </summary>
    public class RawDataCategoryDatagramViewModel : ViewModelBase
    {
        /// <summary>
        /// Property reads and writes pass straight through to this datagram, so edits made on
        /// screen change the object that was passed in.
        /// </summary>
        private readonly RawDataCategoryDatagram _rawDataCategoryDatagram;

        #region constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataCategoryDatagramViewModel"/> class.
        /// </summary>
        /// <param name="rawDataCategoryDatagram">The raw data category datagram.</param>
        public RawDataCategoryDatagramViewModel(RawDataCategoryDatagram rawDataCategoryDatagram)
        {
            _rawDataCategoryDatagram = rawDataCategoryDatagram;
        }

        #endregion

        #region properties

        private string _eraserName;

        /// <summary>
        /// Gets or sets the name of the eraser.
        /// </summary>
        public string EraserName
        {
            get => _eraserName;
            // Raises no change notification, so a binding only shows a value set before it first
            // reads the property.
            set => _eraserName = value;
        }

        /// <summary>
        /// Gets the unique erasure category Guid.
        /// </summary>
        public Guid Guid => _rawDataCategoryDatagram.Guid;

        /// <summary>
        /// Gets the erasure category title.
        /// </summary>
        public string Title => _rawDataCategoryDatagram.Title;

        /// <summary>
        /// Gets the name of the automation id for the erasure category.
        /// </summary>
        /// <value>The name of the automation id.</value>
        public string AutomationID => _rawDataCategoryDatagram.Guid.ToString();

        /// <summary>
        /// Gets or sets a value indicating whether the erasure category is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get => _rawDataCategoryDatagram.IsEnabled;
            set
            {
                _rawDataCategoryDatagram.IsEnabled = value;
                // The name raised here is "IsEnabled", the same as this property's name, so
                // bindings to IsEnabled on this view model still refresh.
                RaisePropertyChanged(nameof(_rawDataCategoryDatagram.IsEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the effect period in days of the erasure category.
        /// </summary>
        public int EffectivePeriodInDays
        {
            get => _rawDataCategoryDatagram.EffectivePeriodInDays;
            set
            {
                _rawDataCategoryDatagram.EffectivePeriodInDays = value;
                RaisePropertyChanged(nameof(EffectivePeriodInDays));
            }
        }

        /// <summary>
        /// attribute to determine if the view model
        /// contains valid data
        /// or has a validation error
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(_error);

        // _error reflects the validation error message
        private     string  _error;

        /// <summary>
        /// Gets the error messages.
        /// </summary>
        public string Error
        {
            get => _error;
            // Notifies only when the new text differs from the current one; null and empty both
            // count as no error.
            set => CompareSetRaiseProperty(ref _error, value);
        }

        #endregion
    }
}
