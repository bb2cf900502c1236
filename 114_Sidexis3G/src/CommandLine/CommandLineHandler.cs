/*
 * Maps command-line switches to actions and runs the matching one once on a background task.
 * Callers register each switch with RegisterCommand before calling ExecuteAsync. ExecuteAsync
 * returns without doing anything when nothing is registered; otherwise ExecuteCommandLineCommand
 * reads the process arguments, picks the key and hands the remaining arguments to that key's
 * action. A failing action or an unsupported switch becomes a confirm message that is both logged
 * and shown. The registered set is cleared after every run, including when no argument is present,
 * so a later ExecuteAsync does nothing until commands are registered again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Sidexis3G.CommandLine
{
    /// <summary>
    /// Verwaltung der CommandLine-Parameter
    /// </summary>
    class CommandLineHandler : ICommandLineHandler
    {
        private readonly IConfirmMessageController _confirmMessageController;

        /// <summary>
        /// Keys are matched with the default case-sensitive string comparer, and the key "*"
        /// receives arguments that do not start with a slash.
        /// </summary>
        private Dictionary<string, Action<List<string>>> commands;

        private readonly ILogger _logger;

        public CommandLineHandler(IConfirmMessageController confirmMessageController, ILoggerService loggerService)
        {
            _confirmMessageController = confirmMessageController;

            _logger = loggerService.GetLogger(GetType());

            commands = new Dictionary<string, Action<List<string>>>();
        }

        /// <summary>
        /// Registrieren eines CommandLine-Parameters mit der entsprechenden Aktion
        /// </summary>
        /// <param name="command"></param>
        /// <param name="action"></param>
        public void RegisterCommand(string command, Action<List<string>> action)
        {
            // Registering the same key twice throws instead of replacing the first action.
            if (commands.ContainsKey(command))
                throw new OwsDuplicateDataException($"The command {command} is already registered.");

            commands.Add(command, action);
        }

        /// <summary>
        /// Asynchrone Ausführung der Abarbeitung der CommandLine-Parameter
        /// </summary>
        public void ExecuteAsync()
        {
            if (!commands.Any())
                return;

            _logger.Info("Executing CommandLine handler...");

            // The task is started but not awaited, so the caller continues while the arguments are
            // processed.
            Task.Factory.StartNew(ExecuteCommandLineCommand);
        }

        /// <summary>
        /// Bestimmung des aktiven CommandLine-Parameters, im Falle eines Parameter,
        /// der vom Plugin unterstützt wird, wird das mit dem Parameter verbundene Command ausgeführt.
        /// In allen anderen Fällen wird der erste CommandLine-Parameter nach dem Aufrufparameter beginnend mit
        /// / oder - zur Fehlererkennung herangezogen und eine entsprechende Fehlermeldung vorbereitet.
        /// Von der UI-Ebene wird dann die Nachricht angezeigt.
        /// </summary>
        private void ExecuteCommandLineCommand()
        {
            _logger.Info("Retrieving CommandLine arguments...");

            var args = Environment.GetCommandLineArgs();

            #region find command

            // Index 0 of GetCommandLineArgs is the program itself, so the first real argument is
            // index 1.
            string arg = args.Skip(1).FirstOrDefault();
            if (string.IsNullOrEmpty(arg))
            {
                _logger.Info("No Command found...");
                commands.Clear();
                return;
            }

            // index is the position of the first argument handed to the action; for "app.exe /open
            // a b" it stays 2 and the action receives [a, b].
            var index = 2;

            if (arg.StartsWith("-"))
            {
                // A leading dash argument is treated as a control parameter and skipped; for
                // "app.exe -x /open a" the key is /open and index 3 passes [a].
                arg = args.Skip(2).FirstOrDefault();
                if (string.IsNullOrEmpty(arg))
                {
                    _logger.Info("No Command found after initial control parameter...");
                    commands.Clear();
                    return;
                }

                index = 3;
            }

            // An argument without a slash is routed to the "*" key, and decrementing index puts
            // that argument itself into the list; "app.exe file.txt" passes [file.txt].
            if (!arg.StartsWith("/"))
            {
                arg = "*";
                index--;
            }

            #endregion

            #region execute command

            if (commands.ContainsKey(arg))
            {
                try
                {
                    commands[arg](args.Skip(index).ToList());
                }
                catch (Exception ex)
                {
                    // The shown text quotes the whole command line, not only the key.
                    var confirmMessage = new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(
                                                                                 string.Format(Resources.ErrorExecutingCommandLineParam,
                                                                                 Environment.CommandLine)
                                                                                 , null, false);
                    _logger.Error(confirmMessage, ex);
                    _confirmMessageController.Show(confirmMessage);
                }
            }
            else
            {
                // For the "*" key, the message names the first real argument instead of the
                // placeholder.
                var confirmMessage = new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(
                                                                                 string.Format(Resources.CommandLineParamNotSupported,
                                                                                 arg.Equals("*") ? args.Skip(1).First() : arg), null, false);

                _logger.Error(confirmMessage);
                _confirmMessageController.Show(confirmMessage);
            }

            // Clearing here and on both early returns makes each registration set run at most
            // once.
            commands.Clear();

            #endregion
        }
    }
}
