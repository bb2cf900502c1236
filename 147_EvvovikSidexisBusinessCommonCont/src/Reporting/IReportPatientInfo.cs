/*
 * Read-only patient fields for reports; BirthDate is nullable, so it may be absent.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportPatientInfo
    {
        string FirstName { get; }
        string LastName { get; }
        DateTime? BirthDate { get; }
        string CardId { get; }
    }
}
