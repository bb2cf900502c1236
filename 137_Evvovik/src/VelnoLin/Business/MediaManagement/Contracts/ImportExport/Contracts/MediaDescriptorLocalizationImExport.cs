/*
 * Holds one culture's short and verbose names for a media descriptor.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class MediaDescriptorLocalizationImExport
    {
        public string CultureCode { get; set; }

        public string ShortName { get; set; }

        public string VerboseName { get; set; }
    }
}
