/*
 * Treats two patient import infos as equal when their first name, last name and birth date yield
 * the same text key. Both Equals and GetHashCode use that key, so they stay consistent.
 */
namespace Evvovik.Business.Import.Utils
{
    #region Usings

    using System.Collections.Generic;
    using System.Globalization;
    using VelnoLin.Business.PatientManagement.Contracts;

    #endregion

    public class ConcatKeyPatientEqualityComparer : IEqualityComparer<PatientImportInfo>
    {
        #region Methods

        #region Interface Methods

        public bool Equals(PatientImportInfo x, PatientImportInfo y)
        {
            return CreateId(x).Equals(CreateId(y));
        }

        public int GetHashCode(PatientImportInfo obj)
        {
            return CreateId(obj).GetHashCode();
        }

        #endregion

        /// <summary>
        /// The birth date uses the invariant general format. For example, first name A, last name B
        /// and birth date 4 March 2001 give "A_B_03/04/2001 00:00:00"; without a birth date the key
        /// ends in "_".
        /// </summary>
        private static string CreateId(PatientImportInfo patient)
        {
            return $"{patient.FirstName}_{patient.LastName}_{(patient.BirthDate.HasValue ? patient.BirthDate.Value.ToString("G", CultureInfo.InvariantCulture) : string.Empty)}";
        }

        #endregion
    }
}
