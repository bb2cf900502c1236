using System;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder
{
    /// <summary>
    /// Published when the shared reminder list was saved, so every view showing reminders reloads it.
    /// </summary>
    public class ReminderUpdatedEvent : OwsCompositePresentationEvent<ReminderUpdatedArgs>
    {
    }

    /// <summary>
    /// Payload of the <see cref="ReminderUpdatedEvent"/>.
    /// </summary>
    public class ReminderUpdatedArgs
    {
        public ReminderUpdatedArgs(Guid senderGuid)
        {
            ClientSenderGuid = senderGuid;
        }

        /// <summary>
        /// Gets the guid of the client that saved the reminders.
        /// </summary>
        public Guid ClientSenderGuid { get; private set; }
    }
}
