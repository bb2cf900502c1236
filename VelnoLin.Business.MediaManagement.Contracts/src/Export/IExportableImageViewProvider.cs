using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// Offers the views of the open workspaces that can be exported as images.
    /// </summary>
    public interface IExportableImageViewProvider
    {
        IEnumerable<ExportableImageViewInfoExt> ExportableImageViewInfo { get; }
    }
}
