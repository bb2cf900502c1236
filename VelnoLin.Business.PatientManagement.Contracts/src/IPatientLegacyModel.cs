using System;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// A patient in the form of the legacy patient data: the identifying values.
    /// </summary>
    public interface IPatientLegacyModel
    {
        Guid Guid { get; }

        string FirstName { get; }

        string LastName { get; }

        DateTime? BirthDate { get; }

        Sex Gender { get; }

        string CardId { get; }

        bool IsCardIdExternal { get; }
    }
}
