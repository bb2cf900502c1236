/*
 * Splits DICOM person-name strings into family, given, middle, prefix and suffix parts and maps
 * them onto patient or user name records. Both entry methods parse through GetDicomPerson. They
 * then build the first name from the given and middle names and the last name from the family name
 * and suffix, with PadNonempty adding a space only when the appended part has content.
 */
using VelnoLin.Business.UserManagement.Contracts;
using System.Linq;

namespace Evvovik.MediaImExport
{
    internal abstract class DicomTools
    {
        internal static PatientName DecomposeDicomPatient(string patientsName)
        {
            // A null name is treated as empty. Splitting an empty string still yields one empty
            // component, so every part and both returned names are empty strings.
            var dicomPerson = GetDicomPerson(patientsName ?? string.Empty);
            var firstName = dicomPerson.GivenNames + PadNonempty(dicomPerson.MiddleName);
            var lastName = dicomPerson.FamilyName + PadNonempty(dicomPerson.Suffixes);

            return new PatientName()
            {
                LastName = lastName,
                FirstName = firstName,
            };
        }

        internal static UserImportInfo? TryReadUserFromDicomReferringPhysician(string dicomReferringPhysicianTag)
        {
            // Blank or whitespace-only tags yield no user at all, rather than a user with empty
            // names.
            if (string.IsNullOrWhiteSpace(dicomReferringPhysicianTag))
            {
                return null;
            }

            var person = GetDicomPerson(dicomReferringPhysicianTag);

            // The prefix component becomes the degree, e.g. "Doe^John^Q^Dr" gives Degree "Dr",
            // FirstName "John Q" and LastName "Doe".
            return new UserImportInfo()
            {
                Degree = person.Prefixes,
                FirstName = person.GivenNames + PadNonempty(person.MiddleName),
                LastName = person.FamilyName + PadNonempty(person.Suffixes),
            };
        }

        private static DicomPerson GetDicomPerson(string dicomPersonString)
        {
            // Only the text before the first '=' is used, split on '^', and each component is
            // stripped of '/' and spaces, e.g. "Doe^John=xyz" gives ["Doe", "John"].
            var components = dicomPersonString.Split('=')[0]
                .Split('^')
                .Select(token => token.Trim('/', ' '))
                .ToArray();

            var person = new DicomPerson();

            // Missing trailing components come back null from ElementAtOrDefault and are replaced
            // by empty strings, so no field of the result is null.
            person.FamilyName = components.ElementAtOrDefault(0) ?? string.Empty;
            person.GivenNames = components.ElementAtOrDefault(1) ?? string.Empty;
            person.MiddleName = components.ElementAtOrDefault(2) ?? string.Empty;
            person.Prefixes = components.ElementAtOrDefault(3) ?? string.Empty;
            person.Suffixes = components.ElementAtOrDefault(4) ?? string.Empty;

            return person;
        }

        private static string PadNonempty(string part)
        {
            return string.IsNullOrWhiteSpace(part) ? string.Empty : " " + part;
        }

        internal struct PatientName
        {
            internal string LastName;

            internal string FirstName;
        }

        private struct DicomPerson
        {
            /// <summary>
            /// Nachname (Feld des DICOM-Tags)
            /// </summary>
            internal string FamilyName;

            /// <summary>
            /// Vornamen (Feld des DICOM-Tags)
            /// </summary>
            internal string GivenNames;

            /// <summary>
            /// Zweite Vornamen (Feld des DICOM-Tags)
            /// </summary>
            internal string MiddleName;

            /// <summary>
            /// Prefix (Feld des DICOM-Tags)
            /// </summary>
            internal string Prefixes;

            /// <summary>
            /// Suffix (Feld des DICOM-Tags)
            /// </summary>
            internal string Suffixes;
        }
    }
}
