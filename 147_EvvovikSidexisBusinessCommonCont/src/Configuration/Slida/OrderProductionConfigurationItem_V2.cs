/*
 * Deserialization shape of a partner entry with the same properties as
 * OrderProductionConfigurationItem, except for UseBitDepthOfOriginalImage. It implements no
 * interface and declares no type identifier.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    public class OrderProductionConfigurationItem_V2
    {
        public string PartnerName { get; set; }
        public string MailboxFilename { get; set; }
        public bool IsAccounting { get; set; }
        public bool ReportInternalIdIfExternalIsMissing { get; set; }
        public bool IsPatientDataBase { get; set; }
        public bool IsImageExchange { get; set; }
        public bool AutomaticallyReceivesCopy { get; set; }
        public bool IntegratePatientNameInImageFileName { get; set; }
        public bool CanBeAccessedByProgramChange { get; set; }
        public string NameAndPathOfSoftware { get; set; }
        public string WindowClassName { get; set; }
        /// <summary>
        /// As on the current item, both options default to their first enum members,
        /// PartnerCanReceiveVolume and Dcm, when stored data leaves them unset.
        /// </summary>
        public SlidaExportOption SlidaExportOption { get; set; } = new SlidaExportOption();
        public Slida3DExportFileFormatOption Slida3DExportFileFormatOption { get; set; } = new Slida3DExportFileFormatOption();
        public bool ExportFileFormatFacescanObj { get; set; }
        public bool EnableThirdPartyVolumeExport { get; set; }
        public string ThirdPartyVolumeExportProfileName { get; set; }
    }
}
