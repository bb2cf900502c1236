namespace Evvovik.Sidexis.Business.Common.Contracts.CommandLine
{
    using System;
    using System.Collections.Generic;

    public interface ICommandLineHandler
    {
        /// <summary>
        /// The action receives the arguments that follow the command as a list.
        /// </summary>
        void RegisterCommand(string command, Action<List<string>> action);

        /// <summary>
        /// Runs the registered action of the command the process was started with, in the background; once, after
        /// the modules have registered their commands.
        /// </summary>
        void ExecuteAsync();
    }
}
