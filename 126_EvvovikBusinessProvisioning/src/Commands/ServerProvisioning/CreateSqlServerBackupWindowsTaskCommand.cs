/*
 * Describes a scheduled Windows task for the SQL Server backup step through ICreateWindowsTask:
 * the task's name, the program it runs and its arguments, the account and password it runs under,
 * and when it repeats.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepSqlServerBackupDescription))]
    public class CreateSqlServerBackupWindowsTaskCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ICreateWindowsTask
    {
        public string Name { get; set; }

        public string ExecutingProgram { get; set; }

        public string CommandLineArguments { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }

        public DateTime TimeOfDay { get; set; }

        /// <summary>
        /// Being a short, the interval can be at most 32767 days.
        /// </summary>
        public short DaysInterval { get; set; }

        public string TaskAuthor { get; set; }
    }
}
