/*
 * Exposes the patient manager's list of patient GUIDs through the facade interface.
 */
namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    using System.Collections.Generic;
    using System;
    using VelnoLin.Business.PatientManagement.Contracts;
    using Evvovik.Api.RawDataEraser.V2;

    internal class PatientManagerFacade : IPatientManagerFacade
    {
        private readonly IPatientManager _patientManager;

        public PatientManagerFacade(IPatientManager patientManager)
        {
            _patientManager = patientManager;
        }

        public IEnumerable<Guid> GetPatientGuids()
        {
            // Passes false to GetAllPatientGuids and returns its sequence unchanged.
            return _patientManager.GetAllPatientGuids(false);
        }
    }
}
