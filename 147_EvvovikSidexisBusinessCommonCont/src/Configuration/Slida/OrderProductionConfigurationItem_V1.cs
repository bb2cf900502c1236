/*
 * Deserialization shape of a partner entry that, besides the shared partner fields, carries two
 * validation error messages, an IsNew flag and a type identifier. It has no export options.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    /// <summary>
    /// This is only for deserialization.
    /// </summary>
    public class OrderProductionConfigurationItem_V1
    {
        public string MailboxValidationError { get; set; }
        public string PartnerNameValidationError { get; set; }
        public bool IsNew { get; set; }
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
        /// Returns "OrderProductionConfigurationItem", not the name of this class.
        /// </summary>
        public string TypeIdentifier => "OrderProductionConfigurationItem";
    }
}
