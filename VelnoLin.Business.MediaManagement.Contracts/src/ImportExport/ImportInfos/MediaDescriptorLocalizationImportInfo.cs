
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// A localized name of a media descriptor as read from import data.
    /// </summary>
    public class MediaDescriptorLocalizationImportInfo
    {
        public string CultureCode { get; set; }

        public string ShortName { get; set; }

        public string VerboseName { get; set; }
    }
}
