namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Copies of a stored patient: a full copy and the compact form used in notifications.
    /// </summary>
    public static class PatientDtoConversions
    {
        /// <summary>
        /// A new patient with the same values (null for null).
        /// </summary>
        public static PatientDto Clone(this PatientDto patient)
        {
            if (patient == null)
                return null;

            // Every property is listed by hand. A property added to PatientDto keeps its default
            // in the copy until it is listed here as well.
            return new PatientDto
            {
                Key = patient.Key,
                Guid = patient.Guid,
                IsDeleted = patient.IsDeleted,
                DeletionDate = patient.DeletionDate,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                BirthDate = patient.BirthDate,
                Birthplace = patient.Birthplace,
                Sex = patient.Sex,
                CardId = patient.CardId,
                IsCardIdExternal = patient.IsCardIdExternal,
                InsuranceNumber = patient.InsuranceNumber,
                EntryDate = patient.EntryDate,
                LatestMediaDate = patient.LatestMediaDate,
                AttendingDoctorId = patient.AttendingDoctorId,
                PicturePath = patient.PicturePath,
                EntityModified = patient.EntityModified,
                PatientModified = patient.PatientModified
            };
        }

        /// <summary>
        /// The compact form of the patient (null for null).
        /// </summary>
        public static PatientCompactDto ToCompactDto(this PatientDto patient)
        {
            if (patient == null)
                return null;

            // PicturePath is left out on purpose, and Birthplace and Sex go to BirthPlace and
            // Gender. A property added to either class needs its own line here, or the compact
            // form keeps the default.
            return new PatientCompactDto
            {
                Key = patient.Key,
                Guid = patient.Guid,
                IsDeleted = patient.IsDeleted,
                DeletionDate = patient.DeletionDate,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                CardId = patient.CardId,
                IsCardIdExternal = patient.IsCardIdExternal,
                BirthPlace = patient.Birthplace,
                InsuranceNumber = patient.InsuranceNumber,
                EntryDate = patient.EntryDate,
                Gender = patient.Sex,
                BirthDate = patient.BirthDate,
                LatestMediaDate = patient.LatestMediaDate,
                AttendingDoctorId = patient.AttendingDoctorId,
                EntityModified = patient.EntityModified,
                PatientModified = patient.PatientModified
            };
        }
    }
}
