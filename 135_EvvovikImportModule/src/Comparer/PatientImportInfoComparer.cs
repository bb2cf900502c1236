/*
 * Treats two patient import entries as equal when first name, last name and birth date all match,
 * with two missing dates counting as equal. The hash joins the same three fields, so equal entries
 * get equal hashes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.ImportModule.Comparer;

internal sealed class PatientImportInfoComparer : IEqualityComparer<PatientImportInfo>
{
    public bool Equals(PatientImportInfo x, PatientImportInfo y)
    {
        // String equality here is ordinal and case-sensitive, so names differing only in case do
        // not match.
        if (x.FirstName == y.FirstName && x.LastName == y.LastName)
        {
            DateTime? dateX = x.BirthDate;
            DateTime? dateY = y.BirthDate;
            // A date on one side and none on the other never match.
            if (dateX.HasValue != dateY.HasValue)
            {
                return false;
            }

            if (!dateX.HasValue)
            {
                return true;
            }

            // Compares full DateTime values including time, while the hash keeps only the date
            // part.
            return dateX.GetValueOrDefault() == dateY.GetValueOrDefault();
        }

        return false;
    }

    public int GetHashCode(PatientImportInfo obj)
    {
        return $"{obj.FirstName}|{obj.LastName}|{obj.BirthDate?.Date.ToString(CultureInfo.InvariantCulture) ?? string.Empty}".GetHashCode();
    }
}
