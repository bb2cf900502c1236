using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Reporting
{
    /// <summary>
    /// Wraps a paper size model for selection lists; the display name is read from the model on
    /// each access, so nothing is cached here.
    /// </summary>
    public sealed class PaperSizeViewModel : NotifyPropertyChangedBase
    {
        #region Attributes

        /// <summary>
        /// The paper size model
        /// </summary>
        private readonly PaperSize _model;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSizeViewModel" /> class.
        /// </summary>
        /// <param name="paperSize">The paper size model.</param>
        public PaperSizeViewModel(PaperSize paperSize)
        {
            // A null paper size is stored as given and only fails later, when DisplayName is read.
            _model = paperSize;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName => _model.Name;

        /// <summary>
        /// Gets the paper size model
        /// </summary>
        public PaperSize Model => _model;

        #endregion
    }
}
