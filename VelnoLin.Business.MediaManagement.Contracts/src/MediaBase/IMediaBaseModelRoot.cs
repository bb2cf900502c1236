using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The root of a media tree; it carries the patient the tree belongs to.
    /// </summary>
    public interface IMediaBaseModelRoot : IMediaBaseModel
    {
        IPatientModel Patient { get; }

        void SetPatient(IPatientModel patientModel);

        void ConfirmMediaHasNoPatient(string storagePath);

        List<IMediaBaseModel> SaveTree(bool keepMediaStateIncomplete = false);
    }
}
