/*
 * Plain state data for database backup settings. It holds an optional backup time, interval and
 * retention, where null means not set, a backup share, a data path, and markers for the SQL Server
 * and whether it is remote.
 */
using System;
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class DatabaseBackupStateData : IStateData
    {
        #region Properties

        //generic
        public ProvisioningMode ProvisioningMode { get; set; }

        //DatabaseBackupSettings

        public TimeSpan? DbBackupTime { get; set; }

        public int? DbBackupIntervallHours { get; set; }

        public int? DbBackupRetentionDays { get; set; }

        public string DbBackupShare { get; set; }

        //RestoreDemoDataSettings

        public string PdataPath { get; set; }

        //marker properties
        public string DbSqlServer { get; set; }

        public bool DbSqlServerIsRemote { get; set; }
        #endregion // Properties
    }
}
