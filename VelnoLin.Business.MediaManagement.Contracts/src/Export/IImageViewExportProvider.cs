using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// Renders the exportable views it offers.
    /// </summary>
    public interface IImageViewExportProvider
    {
        IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo { get; }
    }
}
