using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Writes to the log which imported medium, carrying the data of one patient, was assigned to another.
    /// </summary>
    public class MediaToPatientAssignmentLogger : IMediaToPatientAssignmentLogger
    {
        private readonly ILogger _logger;

        public MediaToPatientAssignmentLogger(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(typeof(MediaToPatientAssignmentLogger));
        }

        public void LogReassignmentOfPatient(IMediaBaseModel mediaBaseModel, PatientImportInfo originalPatient, PatientImportInfo assignedPatient)
        {
            // A null medium leaves the id empty in the message; the patients are written by their
            // ToString.
            _logger.Info("The imported medium " + mediaBaseModel?.Guid + " of the patient " + originalPatient + " was assigned to the patient " + assignedPatient + ".");
        }
    }
}
