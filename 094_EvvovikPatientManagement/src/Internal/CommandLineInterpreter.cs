/*
 * Turns command-line parts into one model call that registers a patient and shows its timeline.
 */
using System.Collections.Generic;
using System.Linq;
using Evvovik.PatientManagement.Model;

namespace Evvovik.PatientManagement.Internal
{
    internal class CommandLineInterpreter
    {
        private readonly PatientManagementModel _patientManagement;

        public CommandLineInterpreter(PatientManagementModel patientManagement)
        {
            _patientManagement = patientManagement;
        }

        public void Execute(List<string> commandLineParts)
        {
            if (commandLineParts.Count < 1)
            {
                return;
            }

            // Only the first part is used, and int.Parse throws on text that is not an integer, so
            // "abc" fails before the model is reached.
            var patientId = int.Parse(commandLineParts.First());

            _patientManagement.RegisterPatientAndShowTimeline(patientId);
        }
    }
}
