/*
 * Holds the settings of one partner entry. An extension compares two entries by reading every
 * readable public property through reflection: strings are compared ordinally and ignoring case,
 * and all other values through object.Equals.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    using System.Linq;
    using System.Reflection;

    public class OrderProductionConfigurationItem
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
        /// These enum properties start at their first members: PartnerCanReceiveVolume and Dcm.
        /// </summary>
        public SlidaExportOption SlidaExportOption { get; set; } = new SlidaExportOption();
        public Slida3DExportFileFormatOption Slida3DExportFileFormatOption { get; set; } = new Slida3DExportFileFormatOption();
        public bool ExportFileFormatFacescanObj { get; set; }
        public bool EnableThirdPartyVolumeExport { get; set; }
        public string ThirdPartyVolumeExportProfileName { get; set; }

        public bool UseBitDepthOfOriginalImage { get; set; }
    }

    public static class OrderProductionConfigurationItemExtensions
    {
        /// <summary>
        /// Does a value comparison of 2 OrderProductionConfigurationItems.
        /// 
        /// If all properties are equal it returns true.
        /// </summary>
        public static bool EqualsByValue(this OrderProductionConfigurationItem thisItem, OrderProductionConfigurationItem otherItem)
        {
            // Two nulls count as equal, while exactly one null counts as unequal.
            if (thisItem == null && otherItem == null)
                return true;

            if (thisItem == null || otherItem == null)
                return false;

            // Properties come from thisItem's runtime type and are read from both items. The
            // result is true when no pair differs. Example: PartnerName "Lab" against "LAB", with
            // everything else equal, gives true, but IsAccounting true against false gives false.
            return !thisItem
                .GetType()
                .GetProperties()
                .Where(propertyInfo => propertyInfo.CanRead)
                .Select(propertyInfo => new
                {
                    propertyInfo,
                    thisValue = propertyInfo.GetValue(thisItem, null)
                })
                .Select(e => new
                {
                    thisEntry = e,
                    otherValue = e.propertyInfo.GetValue(otherItem, null)
                })
                .Where(e => !EqualsOrdinalIgnoreCase(e.thisEntry.thisValue, e.otherValue))
                .Select(e => e.thisEntry.thisValue)
                .Any();
        }

        /// <summary>
        /// The ordinal ignore-case match applies only when both values are strings. Anything else
        /// goes to static object.Equals, which treats two nulls as equal and compares boxed bools
        /// and enums by value.
        /// </summary>
        private static bool EqualsOrdinalIgnoreCase(object firstObject, object secondObject)
        {
            if (firstObject is string firstString &&
                secondObject is string secondString)
            {
                return firstString.Equals(secondString, System.StringComparison.OrdinalIgnoreCase);
            }

            return Equals(firstObject, secondObject);
        }
    }
}
