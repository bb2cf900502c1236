using VelnoLin.Business.MediaManagement.Contracts.Export;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A workspace whose views can be exported as images.
    /// </summary>
    public interface IExportableMediaWorkspace : IImageViewExportProvider
    {
    }
}
