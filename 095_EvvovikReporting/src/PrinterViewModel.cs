using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;

namespace Evvovik.Reporting
{
    /// <summary>
    /// Wraps a printer for selection lists; instances are equal when their display names match, so
    /// two wrappers of the same printer compare as equal.
    /// </summary>
    public sealed class PrinterViewModel : NotifyPropertyChangedBase
    {
        #region Attributes

        /// <summary>
        /// The printer model
        /// </summary>
        private readonly IPrinter _model;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterViewModel" /> class.
        /// </summary>
        /// <param name="printer">The printer model.</param>
        public PrinterViewModel(IPrinter printer)
        {
            _model = printer;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName => Model.GetValueOrDefault(p => p.Name);

        /// <summary>
        /// Gets the printer model
        /// </summary>
        public IPrinter Model => _model;

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Any other type, or null, is never equal.
            var p = obj as PrinterViewModel;
            if (p == null)
            {
                return false;
            }

            // A null display name equals only another null display name;
            // ordinal, case-sensitive comparison.
            return string.Equals(p.DisplayName, DisplayName);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode() => DisplayName?.GetHashCode() ?? 0;

        #endregion
    }
}
