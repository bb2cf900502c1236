#region Using Directives

using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#endregion

namespace CustomBootstrapper.Tools
{
    /// <summary>
    /// Represents a culture-info item.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class LanguageItem
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the LanguageItem class.
        /// </summary>
        /// <param name="cultureInfo"></param>
        public LanguageItem(CultureInfo cultureInfo)
        {
            // LanguageItem keeps reference equality, so two items for the same culture are
            // different values.
            this.CultureInfo = cultureInfo;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The underlying culture info.
        /// </summary>
        public CultureInfo CultureInfo { get; }
        #endregion
    }
}
