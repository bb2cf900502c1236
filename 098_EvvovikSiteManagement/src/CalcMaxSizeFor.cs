namespace Evvovik.SiteManagement
{
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Windows;
    using System.Windows.Markup;
    #pragma warning disable 1591

    /// <summary>
    /// CalcMaxSizeFor
    /// </summary>
    internal enum CalcMaxSizeFor
    {
        /// <summary>
        /// FirstName
        /// </summary>
        FirstName = 0,
        /// <summary>
        /// LastName
        /// </summary>
        LastName = 1,
        /// <summary>
        /// Degree
        /// </summary>
        Degree = 2,
    }
}
