/*
 * Immutable summary of one import. It records whether the logical and physical import contexts
 * were identical, whether the import ran in the background, the imported media GUIDs and an
 * optional patient GUID. ToString renders all of these as one line.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class ImportInfo
    {
        public ImportInfo(bool isLogicalImportContextIdentical, bool isPhysicalImportContextIdentical, bool wasBackgroundImport, IEnumerable<Guid> importedMedia, Guid? patientGuid)
        {
            IsLogicalImportContextIdentical = isLogicalImportContextIdentical;
            IsPhysicalImportContextIdentical = isPhysicalImportContextIdentical;
            WasBackgroundImport = wasBackgroundImport;
            // Copied with ToList, so readers and ToString see a fixed set even if the source
            // sequence changes later.
            ImportedMedia = importedMedia.ToList();
            PatientGuid = patientGuid;
        }

        public bool IsLogicalImportContextIdentical { get; }

        public bool IsPhysicalImportContextIdentical { get; }

        public bool WasBackgroundImport { get; }

        public Guid? PatientGuid { get; }

        public IEnumerable<Guid> ImportedMedia { get; }

        /// <summary>
        /// Uses the invariant culture so the text does not vary by locale. A null PatientGuid
        /// formats as nothing after the label. Media GUIDs are joined with ", ", so two GUIDs g1
        /// and g2 appear as "g1, g2".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "IsLogicalImportContextIdentical: {0}, IsPhysicalImportContextIdentical: {1}, WasBackgroundImport: {2}, PatientGuid: {3}, ImportedMedia: {4}", IsLogicalImportContextIdentical, IsPhysicalImportContextIdentical, WasBackgroundImport, PatientGuid, string.Join(", ", ImportedMedia));
        }
    }
}
