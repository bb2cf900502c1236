/*
 * Decides whether two patient records describe the same identity, and whether an edit from an
 * existing record to a new one may be accepted. A card id counts as valid external or internal
 * only when the external flag matches and the id is non-empty. The change rule builds on those
 * predicates, then counts how many of birth date, last name and first name differ, with isUToken
 * switching between a stricter and a more permissive rule set.
 */
using System;
using VelnoLin.Tools.Extensions.Patient;

namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static class PatientInfoExtensions
    {
        /// <summary>
        /// Names and card id must match ignoring case under invariant culture, and birth date must
        /// match through object.Equals, so two missing dates count as equal; only when all four
        /// agree does the external flag decide the result.
        /// </summary>
        public static bool IdentityEquals(this PatientInfo patientInfo, PatientInfo otherPatientInfo)
        {
            if (string.Equals(patientInfo.FirstName, otherPatientInfo.FirstName, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(patientInfo.LastName, otherPatientInfo.LastName, StringComparison.InvariantCultureIgnoreCase) &&
                object.Equals(patientInfo.BirthDate, otherPatientInfo.BirthDate) &&
                string.Equals(patientInfo.CardId, otherPatientInfo.CardId, StringComparison.InvariantCultureIgnoreCase))
            {
                return patientInfo.IsCardIdExternal == otherPatientInfo.IsCardIdExternal;
            }

            return false;
        }

        /// <summary>
        /// True only for a record flagged external whose card id is neither null nor empty;
        /// HasValidInternalCardId below is the mirror for unflagged records.
        /// </summary>
        public static bool HasValidExternalCardId(this PatientInfo patientInfo)
        {
            if (patientInfo.IsCardIdExternal)
                return !string.IsNullOrEmpty(patientInfo.CardId);

            return false;
        }

        public static bool HasValidInternalCardId(this PatientInfo patientInfo)
        {
            if (!patientInfo.IsCardIdExternal)
                return !string.IsNullOrEmpty(patientInfo.CardId);

            return false;
        }

        /// <summary>
        /// Returns false for a forbidden edit. Without the U-token, an internal id becoming the
        /// same id marked external forbids any birth date or last name change. With it, that same
        /// swap is allowed at once, as is a new external id whose only change is the first name.
        /// </summary>
        public static bool CombinationOfChangesIsAllowed(this PatientInfo existingPatientInfo,
            PatientInfo newPatientInfo, bool isUToken)
        {
            if (!isUToken)
            {
                // The validity checks come first in the && chain, so CardId is known to be
                // non-empty before Equals is called on it.
                if (newPatientInfo.HasValidExternalCardId() && existingPatientInfo.HasValidInternalCardId() &&
                    newPatientInfo.CardId.Equals(existingPatientInfo.CardId, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!existingPatientInfo.BirthDate.Equals(newPatientInfo.BirthDate))
                    {
                        return false;
                    }

                    if (!string.Equals(existingPatientInfo.LastName, newPatientInfo.LastName))
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (newPatientInfo.HasValidExternalCardId() && existingPatientInfo.HasValidInternalCardId() &&
                    newPatientInfo.CardId.Equals(existingPatientInfo.CardId, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }

                if (newPatientInfo.HasValidExternalCardId() &&
                    existingPatientInfo.BirthDate.Equals(newPatientInfo.BirthDate) &&
                    string.Equals(existingPatientInfo.LastName, newPatientInfo.LastName) &&
                    !string.Equals(existingPatientInfo.FirstName, newPatientInfo.FirstName))
                {
                    return true;
                }
            }

            // These name comparisons are ordinal and case-sensitive, unlike IdentityEquals, so a
            // casing-only edit still counts as a change.
            int otherPropertyChanges = 0;
            if (!existingPatientInfo.BirthDate.Equals(newPatientInfo.BirthDate))
            {
                otherPropertyChanges++;
            }

            if (!string.Equals(existingPatientInfo.LastName, newPatientInfo.LastName))
            {
                otherPropertyChanges++;
            }

            if (!string.Equals(existingPatientInfo.FirstName, newPatientInfo.FirstName))
            {
                otherPropertyChanges++;
            }

            // Example: birth date and first name both change, so the count is 2; the edit passes
            // only when the existing id is internal and the new one external.
            if (otherPropertyChanges >= 2 && !existingPatientInfo.BirthDate.Equals(newPatientInfo.BirthDate))
            {
                return existingPatientInfo.HasValidInternalCardId() && newPatientInfo.HasValidExternalCardId();
            }

            // With the U-token, any change between two records that both hold external ids is
            // accepted only when the card ids match ignoring case.
            if (isUToken && otherPropertyChanges >= 1 &&
                newPatientInfo.HasValidExternalCardId() && existingPatientInfo.HasValidExternalCardId())
            {
                return newPatientInfo.CardId.Equals(existingPatientInfo.CardId, StringComparison.CurrentCultureIgnoreCase);
            }

            return true;
        }
    }
}
