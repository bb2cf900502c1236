/*
 * Carries an activation schedule and backup choice as a data contract. A new instance is set to
 * 23:00 on day 1, with backup on and the local machine's backup share as the path. The interval
 * starts at Never.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
    [DataContract]
    public sealed class ActivationSettingsDatagram
    {
        private const DeletionInterval DEFAULT_DELETION_INTERVAL = DeletionInterval.Never;
        private const short DEFAULT_DAY_OF_INTERVAL = 1;
        private const short DEFAULT_TIME_OF_DAY_HOUR = 23;
        private const short DEFAULT_TIME_OF_DAY_MINUTE = 0;
        private const bool DEFAULT_IS_BACKUP_ENABLED = true;
        private const string DEFAULT_NAME_OF_PDATASEC_FOLDER = "PDATASEC$";
        private const string DEFAULT_NAME_OF_BACKUP_FOLDER = "DeletedData";
        private const string DEFAULT_BACKUP_PATH_FORMAT = @"\\{0}\{1}\{2}";

        /// <summary>
        /// There is no initializer, so the default is the enum's zero value, Never, and DayMatches
        /// returns false until an interval is set.
        /// </summary>
        [DataMember]
        public DeletionInterval DeletionInterval { get; set; }

        [DataMember]
        public short DayOfInterval { get; set; } = DEFAULT_DAY_OF_INTERVAL;

        [DataMember]
        public short TimeOfDayHour { get; set; } = DEFAULT_TIME_OF_DAY_HOUR;

        [DataMember]
        public short TimeOfDayMinute { get; set; } = DEFAULT_TIME_OF_DAY_MINUTE;

        [DataMember]
        public bool IsBackupEnabled { get; set; } = DefaultIsBackupEnabled;

        [DataMember]
        public string BackupPath { get; set; } = DefaultBackupPath;

        public static bool DefaultIsBackupEnabled { get; } = DEFAULT_IS_BACKUP_ENABLED;

        /// <summary>
        /// This is computed once, when the type is initialized, from Environment.MachineName: a
        /// machine named WS01 gives \\WS01\PDATASEC$\DeletedData.
        /// </summary>
        public static string DefaultBackupPath { get; } =
            string.Format(DEFAULT_BACKUP_PATH_FORMAT, Environment.MachineName, DEFAULT_NAME_OF_PDATASEC_FOLDER,
                DEFAULT_NAME_OF_BACKUP_FOLDER);
    }
}
