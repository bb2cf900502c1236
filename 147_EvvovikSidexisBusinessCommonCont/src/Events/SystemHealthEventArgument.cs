/*
 * Immutable system health report made of a state, a warning popup timeout in unstated units, and a
 * list of messages.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using System.Collections.Generic;
    using System.Linq;

    public class SystemHealthEventArgument
    {
        public SystemHealthEventArgument(IReadOnlyList<string> messages, EnumSystemHealthState state, int warningPopupTimeout)
        {
            // ToList copies the messages, so later changes to the caller's list do not appear
            // here. A null argument throws.
            Messages = messages.ToList();
            State = state;
            WarningPopupTimeout = warningPopupTimeout;
        }

        public IReadOnlyList<string> Messages { get; }

        public EnumSystemHealthState State { get; }

        public int WarningPopupTimeout { get; }
    }
}
