namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder
{
    using System;
    using System.ComponentModel;
    using Evvovik.Sidexis.Common.Resources.Properties;

    /// <summary>
    /// Reminder entry whose IDataErrorInfo validation reports only an empty Name; the object-level
    /// Error is always empty.
    /// </summary>
    public class Reminder : IDataErrorInfo
    {
        public bool IsSidexisRestartRequired { get; set; }
        public string Key { get; set; }
        public DateTime? LastExecutionDate { get; set; }
        public DateTime? ReminderDate { get; set; }
        public string Name { get; set; }
        public int IntervalInDays { get; set; }
        public string ExecutingProgram { get; set; }
        public bool AutomaticallySetToDone { get; set; }
        public bool IsReminderTurnedOn { get; set; }

        public string Error => string.Empty;

        /// <summary>
        /// The column name is matched ordinally and case-sensitively, so "name" yields no error.
        /// For "Name" with a null or "" value, the localized NameCanNotBeEmpty text is returned;
        /// any other case returns an empty string.
        /// </summary>
        public string this[string columnName] =>
            (string.Equals(columnName, nameof(Name), StringComparison.Ordinal)
             && string.IsNullOrEmpty(Name)
                ? Resources.NameCanNotBeEmpty
                : string.Empty);
    }
}
