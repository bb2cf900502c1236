using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface IMediaToPatientAssignmentLogger
    {
        /// <summary>
        /// Records that imported media carrying the data of one patient were assigned to another.
        /// </summary>
        void LogReassignmentOfPatient(IMediaBaseModel mediaBaseModel, PatientImportInfo originalPatient, PatientImportInfo assignedPatient);
    }
}
