namespace VelnoLin.Business.PatientManagement.Contracts
{
    public static class PatientImportInfoExtensions
    {
        /// <summary>
        /// True if the info identifies no one: no first or last name (blank counts as none), no birth
        /// date and no card id. Media with such an info count as media without patient data.
        /// </summary>
        public static bool IsEmpty(this PatientImportInfo patientImportInfo)
        {
            return string.IsNullOrWhiteSpace(patientImportInfo.FirstName)
                && string.IsNullOrWhiteSpace(patientImportInfo.LastName)
                && !patientImportInfo.BirthDate.HasValue
                && string.IsNullOrWhiteSpace(patientImportInfo.CardId);
        }
    }
}
