/*
 * Gives patient models an equality test on first name, last name and birth date with the time
 * dropped, by comparing the hashes of one joined string; an extension method uses a single shared
 * comparer instance.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.IntegrationTesting;

namespace Evvovik.ImportModule.Comparer;

public static class IPatientModelComparerExtender
{
    public static readonly IPatientModelComparer patientModelComparer = new IPatientModelComparer();
    public static bool EqualsByHash(this IPatientModel instance, IPatientModel reference)
    {
        return patientModelComparer.Equals(instance, reference);
    }
}

public class IPatientModelComparer : IEqualityComparer<IPatientModel>
{
    #region Methods

    public bool Equals(IPatientModel x, IPatientModel y)
    {
        Assert.AssertNotNull(x);
        Assert.AssertNotNull(y);

        return GetHashCode(x) == GetHashCode(y);
    }

    public int GetHashCode(IPatientModel obj)
    {
        // A missing birth date becomes DateTime's default value, so it matches a patient whose
        // date is that value.
        return $"{obj.FirstName}|{obj.LastName}|{obj.BirthDate.GetValueOrDefault().Date}".GetHashCode();
    }

    #endregion
}
