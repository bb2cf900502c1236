namespace Evvovik.Quatato.Domain.Context
{
    /// <summary>
    /// Defines different modes for the free text rendering
    /// </summary>
    public enum FreeTextMode
    {
        /// <summary>
        /// Undefined mode
        /// </summary>
        Undefined,

        /// <summary>
        /// Automatically grow the rectangle when text doesn't fit
        /// </summary>
        AutoGrow,

        /// <summary>
        /// Wordwrap and linewrap
        /// </summary>
        WordAndLineWrap,
    }
}
