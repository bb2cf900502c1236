/*
 * Describes one raster image to export with its target file name, plus a separate selection flag.
 */
using VelnoLin.Business.MediaManagement.Contracts.Export;

namespace Evvovik.ExportModule.ExportItemChooser;

public interface IRasterImageExportItem
{
    ExportableImageViewInfoExt ExportableImageViewInfo { get; }

    string FileName { get; }
}

public interface ISelectable
{
    public bool IsSelected { get; set; }
}
