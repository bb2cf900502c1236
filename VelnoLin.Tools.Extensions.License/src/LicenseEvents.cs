using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.License.Contracts
{
    /// <summary>
    /// Events of the licensing.
    /// </summary>
    public static class LicenseEvents
    {
        /// <summary>
        /// Asks the licence controllers to check the licence now and to ask the user for a
        /// registration when one is required. The payload is free text naming the occasion.
        /// </summary>
        public class CheckLicenseEvent : OwsCompositePresentationEvent<string>
        {
        }
    }
}
