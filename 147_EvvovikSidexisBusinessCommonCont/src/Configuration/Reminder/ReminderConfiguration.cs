/*
 * Versionable configuration wrapping a list of reminders under the identifier
 * "ReminderConfiguration".
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder
{
    using VelnoLin.Business.Model.Contracts.Configuration;
    using System.Collections.Generic;

    public class ReminderConfiguration : IVersionableConfiguration
    {
        public ReminderConfiguration()
        {
            // The list starts empty rather than null, though the public setter lets callers
            // replace it.
            ReminderCollection = new List<Reminder>();
        }

        public List<Reminder> ReminderCollection { get; set; }

        public string TypeIdentifier
        {
            get
            {
                return "ReminderConfiguration";
            }
        }
    }
}
