/*
 * Treats two patient import records as equal when their first name, last name and birth date match
 * exactly, by joining the three into one key string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Import.Utils
{
    public class ConcatKeyPatientEqualityComparer : IEqualityComparer<PatientImportInfo>
    {
        public bool Equals(PatientImportInfo x, PatientImportInfo y)
        {
            return CreateId(x).Equals(CreateId(y));
        }

        public int GetHashCode(PatientImportInfo obj)
        {
            return CreateId(obj).GetHashCode();
        }

        /// <summary>
        /// Null names join as empty, and a missing birth date leaves the key ending in "_". For
        /// example, Anna, Berg, 4 March 1990 gives "Anna_Berg_03/04/1990 00:00:00", compared
        /// case-sensitively. A null patient throws here.
        /// </summary>
        private static string CreateId(PatientImportInfo patient)
        {
            return string.Concat(new[]
            {
                patient.FirstName,
                "_",
                patient.LastName,
                "_",
                patient.BirthDate.HasValue ? patient.BirthDate.Value.ToString("G", CultureInfo.InvariantCulture) : string.Empty
            });
        }
    }
}
