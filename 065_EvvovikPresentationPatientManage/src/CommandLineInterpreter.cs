using VelnoLin.Tools.Order;
using Evvovik.Business.PatientManagement.Contracts;
using System.Collections.Generic;
using System.Linq;


namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Interpreting the command line calls
    /// </summary>
    class CommandLineInterpreter
    {
        private readonly IPatientManagement _patientManagement;
        private readonly IPatientDisplayModel _patientDisplayModel;

        /// <summary>
        /// Create an instance of the Class with the necessary parameter,.
        /// </summary>
        /// <param name="patientManagement">PatientManagement Class</param>
        /// <param name="patientDisplayModel">PatienDisplayModel Class</param>
        public CommandLineInterpreter(IPatientManagement patientManagement, IPatientDisplayModel patientDisplayModel)
        {
            _patientDisplayModel = patientDisplayModel;
            _patientManagement = patientManagement;
        }


        /// <summary>
        /// Interpret the commandparts and switch to the indicated Patient in the timeline
        /// </summary>
        /// <param name="commandLineParts"></param>
        public void Execute(List<string> commandLineParts)
        {
            // Only the first part is used; any further command line parts are ignored.
            var numberOfCommandLinParts = commandLineParts.Count;
            //only the ID is interpreted
            if(numberOfCommandLinParts >= 1)
            {
                var iD = commandLineParts.First();
                // int.Parse throws on a non-numeric or out-of-range first part; no fallback is
                // applied here.
                _patientManagement.RegisterPatientAndShowTimeline(int.Parse(iD), _patientDisplayModel);
            }
        }
    }
}
