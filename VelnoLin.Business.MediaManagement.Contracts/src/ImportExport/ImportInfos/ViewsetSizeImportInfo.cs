
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// The total size of a viewset as read from import data.
    /// </summary>
    public class ViewsetSizeImportInfo
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }
}
