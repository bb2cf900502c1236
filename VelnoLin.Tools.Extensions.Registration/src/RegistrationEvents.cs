using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Registration.Contracts
{
    /// <summary>
    /// Events of the product registration.
    /// </summary>
    public static class RegistrationEvents
    {
        /// <summary>
        /// Asks the registration controllers to check whether the registration hint is due and to
        /// show it then. The payload is free text naming the occasion.
        /// </summary>
        public class CheckRegistrationEvent : OwsCompositePresentationEvent<string>
        {
        }
    }
}
