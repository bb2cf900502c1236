
namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// An exportable view as offered by the export provider.
    /// </summary>
    public class ExportableImageViewInfoExt : ExportableImageViewInfo
    {
        public ExportableImageViewInfoExt(ExportableImageViewInfo info)
            : base(info.ViewId, info.MediaBase, info.MediaDescriptorName, info.MediaFrameTypeName, info.WorkspaceTypeName, info.WorkspaceTitle, info.ViewTitle, info.WorkspaceInstance)
        {
        }
    }
}
