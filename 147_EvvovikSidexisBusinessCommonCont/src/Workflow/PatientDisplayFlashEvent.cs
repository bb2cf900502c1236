/*
 * Declares an aggregated presentation event whose argument type carries no data, so publishing it
 * acts purely as a signal.
 */
#region

using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class PatientDisplayFlashEvent : OwsCompositePresentationEvent<PatientDisplayFlashEventArgs>
    {
        #region Constructors
        public PatientDisplayFlashEvent() : base()
        {
            
        }
        #endregion

    }
}
