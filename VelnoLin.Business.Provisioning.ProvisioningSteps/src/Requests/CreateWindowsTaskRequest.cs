using System;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// A scheduled Windows task that runs a program every few days at a time of day under an
    /// account. The task path is the folder (author) the task is filed under.
    /// </summary>
    public class CreateWindowsTaskRequest : ICreateWindowsTask
    {
        public CreateWindowsTaskRequest(string name, string executingProgram, string account, string password, DateTime timeOfDay, short daysInterval, string taskPath)
        {
            Name = name;
            ExecutingProgram = executingProgram;
            Account = account;
            Password = password;
            TimeOfDay = timeOfDay;
            DaysInterval = daysInterval;
            TaskAuthor = taskPath;
        }

        public string Name { get; }

        public string ExecutingProgram { get; }

        /// <summary>
        /// The request carries no arguments; the program runs without any.
        /// </summary>
        public string CommandLineArguments => string.Empty;

        public string Account { get; }

        public string Password { get; }

        public DateTime TimeOfDay { get; }

        public short DaysInterval { get; }

        public string TaskAuthor { get; }
    }
}
