namespace VelnoLin.Data.Management
{
    /// <summary>
    /// The view that part 071's quality check summary mapping reads (OwsQualityCheckSummaryView) in the SQLite schema:
    /// one row per quality check with its acceptance check, hardware set (a constancy check's is its acceptance
    /// check's), device and standard. The schema made from the mappings holds a table of that name, which the view
    /// replaces.
    /// </summary>
    internal static class QualityCheckSummaryView
    {
        public const string Create =
            "DROP TABLE IF EXISTS OwsQualityCheckSummaryView; " +
            "CREATE VIEW OwsQualityCheckSummaryView AS " +
            "SELECT qc.QualityCheckId, qc.Guid, qc.Interval, acceptance.Guid AS AcceptanceQualityCheckGuid, qc.IsDeleted, " +
            "standard.Name AS StandardName, standard.Guid AS StandardGuid, hs.HardwareSetType, hs.Name AS HardwareSetName, " +
            "hs.Guid AS HardwareSetGuid, d.Guid AS DeviceGuid, d.Location AS DeviceLocation, d.Name AS DeviceName, " +
            "qc.Description, qc.Comment, CASE WHEN qc.AcceptanceQualityCheckId IS NULL THEN 1 ELSE 0 END AS IsAcceptance, qc.CreationDate " +
            "FROM OwsQualityCheck qc " +
            "LEFT JOIN OwsQualityCheck acceptance ON acceptance.QualityCheckId = qc.AcceptanceQualityCheckId " +
            "LEFT JOIN OwsHardwareSet hs ON hs.HardwareSetId = COALESCE(qc.HardwareSetId, acceptance.HardwareSetId) " +
            "LEFT JOIN OwsDevice d ON d.DeviceId = hs.DeviceId " +
            "LEFT JOIN OwsQualityCheckStandard standard ON standard.StandardId = qc.StandardId";

        public const string Drop = "DROP VIEW IF EXISTS OwsQualityCheckSummaryView";
    }
}
