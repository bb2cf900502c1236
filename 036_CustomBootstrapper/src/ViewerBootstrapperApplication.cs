/*
 * Runs the bootstrapper application. Run builds the shared static Model, captures the current
 * thread's dispatcher and runs detection. It creates the RootView window only for full or passive
 * display. When resuming after a reboot with the EULA already confirmed, it plans an install
 * straight away. It then blocks in Dispatcher.Run until the dispatcher shuts down, and finally
 * quits the engine with Model.Result. The static members let views and view models reach Model,
 * View and Dispatcher; they are valid only after Run sets them, and View stays null when no UI is
 * shown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Windows.Threading;
using CustomBootstrapper.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace CustomBootstrapper
{
    using CustomBootstrapper.ViewModels;

    public class ViewerBootstrapperApplication : BootstrapperApplication
    {
        #region Controllers

        public static Model Model { get; private set; }

        public static RootView View { get; private set; }

        public static Dispatcher Dispatcher { get; private set; }

        private static FolderBrowserDialog _browserDialog;

        #endregion

        #region Functions

        /// <summary>
        /// Needs View to be non-null, because it sets the wait cursor on it. The call waits at most
        /// 5000 ms for the new process to become idle, and the finally block restores the previous
        /// cursor even if starting the process throws. Process.Start can return null when no new
        /// process is started, hence the null-conditional call.
        /// </summary>
        public static void StartProcess(string uri, string arguments)
        {
            var preCursor = View.Cursor;
            View.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                Model.Engine.Log(LogLevel.Verbose, $"Calling {uri} {arguments}");

                var startInfo = new ProcessStartInfo(uri)
                {
                    Arguments = arguments
                };

                var process = Process.Start(startInfo);
                process?.WaitForInputIdle(5000);
            }
            finally
            {
                View.Cursor = preCursor;
            }
        }

        /// <summary>
        /// The action is recorded in the model before Engine.Plan runs, so other code can tell
        /// which action was requested.
        /// </summary>
        public static void Plan(LaunchAction action)
        {
            Model.PlannedAction = action;
            Model.Engine.Plan(Model.PlannedAction);
        }

        public static void ChooseFolder()
        {
            // Invoke runs the body synchronously on the dispatcher captured in Run, so this method
            // can be called from any thread. The dialog is created once and then reused, so the
            // initial ProgramFiles folder applies only to the first call, and later calls reopen
            // the dialog at the last selected path.
            Dispatcher.Invoke(new Action(() =>
            {
                var inititalFolder = Model.Engine.StringVariables["ProgramFiles6432Folder"];
                if (_browserDialog == null)
                {
                    _browserDialog = new FolderBrowserDialog
                    {
                        RootFolder = Environment.SpecialFolder.MyComputer,
                        SelectedPath = inititalFolder,
                        ShowNewFolderButton = false
                    };
                }

                var result = _browserDialog.ShowDialog();

                if (DialogResult.OK == result)
                {
                    // The fixed subfolders are always appended, so choosing C:\Apps gives
                    // C:\Apps\Evvovik\SidexisViewer.
                    Model.InstallDirectory = Path.Combine(_browserDialog.SelectedPath, "Evvovik", "SidexisViewer");
                }
            }));
        }

        #endregion

        protected override void Run()
        {
            Engine.Log(LogLevel.Verbose, "Running the Bootstrapper Application.");

            Model = new Model(this);
            // ChooseFolder and the Dispatcher.Run call below rely on this being the dispatcher of
            // the thread running Run.
            Dispatcher = Dispatcher.CurrentDispatcher;

            var viewModel = new RootViewModel();

            Engine.Detect();

            // For other display modes no window is created and View stays null, so StartProcess
            // cannot be used in that case.
            if (Display.Full == Model.Command.Display || Display.Passive == Model.Command.Display)
            {
                Engine.Log(LogLevel.Verbose, "Creating a UI.");

                View = new RootView(viewModel);
                View.Show();
            }
            
            // On a resume after reboot with the EULA confirmed, installation is planned without
            // waiting for user input.
            if (Model.Command.Resume == ResumeType.Reboot && Model.IsEulaConfirmed)
            {
                Model.Engine.Log(LogLevel.Verbose, "Eula is confirmed after reboot => install viewer.");
                Plan(LaunchAction.Install);
            }

            // Blocks until the dispatcher is shut down; RootView's Closed handler calls
            // InvokeShutdown, which lets execution continue to Quit.
            Dispatcher.Run();
            Engine.Quit(Model.Result);
        }
    }
}
