using VelnoLin.Business.MediaManagement.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IRasterImageExportItem
    {
        /// <summary>
        /// Gets the exportable image view info.
        /// </summary>
        /// <value>
        /// The exportable image view info.
        /// </value>
        ExportableImageViewInfoExt ExportableImageViewInfo { get; }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        string FileName { get; }
    }
}
