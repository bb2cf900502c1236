/*
 * Payload type for ProcessSlidaInputEvent; it holds no data and has only a parameterless
 * constructor.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    public class ProcessSlidaInputEventArgs
    {
        public ProcessSlidaInputEventArgs()
        {
        }
    }
}
