namespace Evvovik.Sidexis.Business.Common.Contracts
{
    using VelnoLin.Presentation.Printing.Contracts;

    /// <summary>
    /// Implement this interface if your are a <see cref="IPrintCofeModel"/> model and the plugin regarding this model
    /// is checking the capability <see cref="IPrintable"/>
    /// </summary>
    public interface IPrintable
    {
        /// <summary>
        /// Checked before printing media, so a plugin can refuse when memory is short.
        /// </summary>
        bool IsEnoughMemoryAvailableToPrintMedia();
    }
}
