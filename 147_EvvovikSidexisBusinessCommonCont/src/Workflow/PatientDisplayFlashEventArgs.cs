/*
 * Payload type for the patient display flash event; it holds no data.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class PatientDisplayFlashEventArgs
    {
        #region Constructors
        public PatientDisplayFlashEventArgs()
        {
            
        }
        #endregion
    }
}
