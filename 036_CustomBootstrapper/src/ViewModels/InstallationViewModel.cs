/*
 * Drives the installer page and reacts to the bootstrapper engine's detect, plan, error and apply
 * events. Each handler moves the shared RootViewModel through its DetectState and InstallState
 * values, and the view model re-raises its own derived properties when those change. Install and
 * uninstall commands call ViewerBootstrapperApplication.Plan. PlanComplete then starts Apply, and
 * ApplyComplete either closes the window after an uninstall or copies files and starts the
 * installed executable. PreApplyState is saved before Apply so that a cancelled elevation prompt
 * or a failed apply can be told apart from a real state change.
 */
#region Using Directives

using CustomBootstrapper.Tools;

using Microsoft.Win32;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

#endregion

namespace CustomBootstrapper.ViewModels
{
    using CustomBootstrapper.Tools;

    /// <summary>
    /// View model for the installation page.
    /// </summary>
    public class InstallationViewModel : PropertyNotifyBase
    {
        #region Fields
        /// <summary>
        /// Shared state owner: its DetectState, InstallState, Canceled and PreApplyState are read
        /// and written by every handler here.
        /// </summary>
        readonly RootViewModel root;

        ICommand installCommand;
        ICommand installFolderCommand;
        ICommand uninstallCommand;
        ICommand tryAgainCommand;

        string message;

        RelayCommand importCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the InstallationViewModel class.
        /// </summary>
        public InstallationViewModel(RootViewModel root)
        {
            this.root = root;
            // Subscribed before any engine event can fire, so derived flags such as
            // CompleteEnabled follow every state change the handlers below make.
            this.root.PropertyChanged += this.RootPropertyChanged;

            // Initialize bootstrapper events.
            ViewerBootstrapperApplication.Model.Bootstrapper.DetectBegin += this.DetectBegin;
            ViewerBootstrapperApplication.Model.Bootstrapper.DetectRelatedBundle += DetectedRelatedBundle;
            ViewerBootstrapperApplication.Model.Bootstrapper.DetectComplete += this.DetectComplete;

            ViewerBootstrapperApplication.Model.Bootstrapper.PlanPackageBegin += this.PlanPackageBegin;
            ViewerBootstrapperApplication.Model.Bootstrapper.PlanComplete += this.PlanComplete;

            ViewerBootstrapperApplication.Model.Bootstrapper.Error += this.ExecuteError;
            ViewerBootstrapperApplication.Model.Bootstrapper.ApplyComplete += this.ApplyComplete;

            // initialize preview image
            var wixBundleSourceFolder = ViewerBootstrapperApplication.Model.WixBundleSourceFolder;
            // Example: a source folder of C:\Media gives C:\Media\DICOM\Preview.jpg.
            var imagePath = Path.Combine(wixBundleSourceFolder, @"DICOM\Preview.jpg");

            if (File.Exists(imagePath))
            {
                // UriSource must be set between BeginInit and EndInit for BitmapImage to load from
                // it.
                BitmapImage imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.UriSource = new Uri(imagePath, UriKind.Absolute);
                imageSource.EndInit();

                this.PreviewImageSource = imageSource;
            }
            else
            {
                // Only the bundle source folder is logged, not the full image path.
                // PreviewImageSource stays null in this case.
                Log(string.Format("Could not find preview image at {0}", wixBundleSourceFolder), Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose);
            }
        }

        #endregion

        #region Properties
        public ICommand CloseCommand
        {
            get { return root.CloseCommand; }
        }

        public BitmapImage PreviewImageSource { get; }

        /// <summary>
        /// The version of the bundle.
        /// </summary>
        public string Version
        {
            get { return "v" + ViewerBootstrapperApplication.Model.Version.ToString(); }
        }

        /// <summary>
        /// The message from the last error that occurred.
        /// </summary>
        public string Message
        {
            get { return this.message; }

            set
            {
                if (this.message != value)
                {
                    this.message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Exit is allowed in every state except Applying.
        /// </summary>
        public bool ExitEnabled
        {
            get { return this.root.InstallState != InstallationState.Applying; }
        }

        public ICommand ImportCommand
        {
            // Created on first access and then reused. Import is offered only when an earlier
            // install was detected and no uninstall is planned, which is the opposite DetectState
            // from InstallCommand.
            get { return this.importCommand ?? (this.importCommand = new RelayCommand(param => this.LaunchSidexis(), param => this.ImportCommandCanExecute && this.root.InstallState == InstallationState.Waiting)); }
        }

        public ICommand InstallCommand
        {
            // Both commands also need InstallState Waiting, which DetectComplete sets. Their
            // CanExecute is re-queried through CommandManager.RequerySuggested.
            get { return this.installCommand ?? (this.installCommand = new RelayCommand(param => ViewerBootstrapperApplication.Plan(LaunchAction.Install), param => this.InstallCommandCanExecute && this.root.InstallState == InstallationState.Waiting)); }
        }

        /// <summary>
        /// Reads Model.PlannedAction, which DetectBegin resets to Unknown.
        /// </summary>
        public bool IsNotUninstalling { get { return ViewerBootstrapperApplication.Model.PlannedAction != LaunchAction.Uninstall; } }

        public string InstallDirectory
        {
            get { return ViewerBootstrapperApplication.Model.InstallDirectory; }
            set
            {
                if (ViewerBootstrapperApplication.Model.InstallDirectory != value)
                {
                    ViewerBootstrapperApplication.Model.InstallDirectory = value;
                    this.OnPropertyChanged("InstallDirectory");
                }
            }
        }

        public bool IsEulaConfirmed
        {
            get { return ViewerBootstrapperApplication.Model.IsEulaConfirmed; }
            set { ViewerBootstrapperApplication.Model.IsEulaConfirmed = value; }
        }

        public ICommand InstallFolderCommand
        {
            get
            {
                // After the folder dialog, InstallDirectory is raised so the bound path refreshes
                // even though the setter was bypassed.
                return this.installFolderCommand ?? (this.installFolderCommand = new RelayCommand(param =>
                {
                    ViewerBootstrapperApplication.ChooseFolder();
                    this.OnPropertyChanged("InstallDirectory");
                }, param => this.InstallCommandCanExecute && this.root.InstallState == InstallationState.Waiting));
            }
        }

        public bool InstallCommandCanExecute
        {
            // DetectBegin sets Absent; DetectComplete switches to Present only when the engine has
            // a PreviousInstallFolder string variable.
            get { return this.root.DetectState == DetectionState.Absent && IsNotUninstalling; }
        }

        public bool ImportCommandCanExecute
        {
            get { return this.root.DetectState == DetectionState.Present && IsNotUninstalling; }
        }

        public bool CompleteEnabled
        {
            get { return this.root.InstallState == InstallationState.Applied; }
        }

        public ICommand UninstallCommand
        {
            get { return this.uninstallCommand ?? (this.uninstallCommand = new RelayCommand(param => ViewerBootstrapperApplication.Plan(LaunchAction.Uninstall), param => this.root.DetectState == DetectionState.Present && this.root.InstallState == InstallationState.Waiting)); }
        }

        public bool UninstallEnabled
        {
            // Evaluates the command's own predicate; the parameter is ignored by it.
            get { return this.UninstallCommand.CanExecute(this); }
        }

        public ICommand TryAgainCommand
        {
            get
            {
                // Clears Canceled first so ExecuteError does not answer Cancel to the new run,
                // then plans the same action again. It is enabled only in the Failed state.
                return this.tryAgainCommand ?? (this.tryAgainCommand = new RelayCommand(param =>
                {
                    this.root.Canceled = false;
                    ViewerBootstrapperApplication.Plan(ViewerBootstrapperApplication.Model.PlannedAction);
                }, param => this.root.InstallState == InstallationState.Failed));
            }
        }
        #endregion

        #region Methods
        static void Log(String message, LogLevel logLevel = LogLevel.Verbose)
        {
            ViewerBootstrapperApplication.Model.Engine.Log(logLevel, message);
        }

        /// <summary>
        /// Raises every property derived from the two root states so the bindings re-read them.
        /// </summary>
        void RootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DetectState" ||
                e.PropertyName == "InstallState")
            {
                this.OnPropertyChanged("CompleteEnabled");
                this.OnPropertyChanged("ExitEnabled");
                this.OnPropertyChanged("InstallCommandCanExecute");
                this.OnPropertyChanged("ImportCommandCanExecute");
                this.OnPropertyChanged("UninstallEnabled");
            }
        }

        private void LaunchSidexis()
        {
            if (InstallDirectory != null)
            {
                // The executable name is fixed and looked up under the current InstallDirectory.
                var exePath = Path.Combine(InstallDirectory, "Sidexis4.exe");
                if (File.Exists(exePath))
                {
                    var wixBundleSourceFolder = ViewerBootstrapperApplication.Model.WixBundleSourceFolder;
                    var sdfPath = Path.Combine(wixBundleSourceFolder, @"S4Viewer\Evvovik\SIDEXIS4\SidexisDB.sdf");
                    var dicomdirPath = Path.Combine(wixBundleSourceFolder, @"DICOM\DICOMDIR");

                    // Example: source folder C:\Media gives the arguments
                    // "C:\Media\DICOM\DICOMDIR" /d, with the path quoted to survive spaces.
                    var args = $@"""{dicomdirPath}"" /d";

                    // When the database file ships with the bundle, it is copied over any existing
                    // copy in the install directory. The executable is then started with no
                    // arguments instead of the DICOMDIR import.
                    if (File.Exists(sdfPath))
                    {
                        File.Copy(sdfPath, Path.Combine(InstallDirectory, "SidexisDB.sdf"), true);
                        args = string.Empty;
                    }

                    ViewerBootstrapperApplication.StartProcess(exePath, args);

                    Log("Automatically closing the window since install was successful.");
                    // The window closes only after the process start has been requested. On either
                    // logged failure it stays open.
                    ViewerBootstrapperApplication.View.Close();
                }
                else
                {
                    Log($"Sidexis executable does not exist: {exePath}.", Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error);
                }
            }
            else
            {
                Log("Sidexis install directory was not found.", Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error);
            }
        }



        #endregion

        #region Bootstrapper event handlers

        /// <summary>
        /// Resets detection to Absent and clears the planned action at the start of each detect
        /// pass, so the stale results of an earlier pass are not reused.
        /// </summary>
        void DetectBegin(object sender, DetectBeginEventArgs e)
        {
            this.root.DetectState = DetectionState.Absent;
            ViewerBootstrapperApplication.Model.PlannedAction = LaunchAction.Unknown;
        }

        static void DetectedRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Log("Tag: " + e.BundleTag);
            Log("Operation: " + e.Operation);
            Log("Relationship: " + e.RelationType);
            Log("Version: " + e.Version);
        }

        /// <summary>
        /// Sets InstallState to Waiting first; if the status failed, it is overwritten with Failed
        /// at the end. The automatic uninstall plan is still requested before that status check.
        /// </summary>
        void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            this.root.InstallState = InstallationState.Waiting;
            if (ViewerBootstrapperApplication.Model.Engine.StringVariables.Contains("PreviousInstallFolder"))
            {
                this.root.DetectState = DetectionState.Present;
            }

            if (LaunchAction.Uninstall == ViewerBootstrapperApplication.Model.Command.Action)
            {
                Log("Invoking automatic plan for uninstall");
                ViewerBootstrapperApplication.Plan(LaunchAction.Uninstall);
            }

            if (!Hresult.Succeeded(e.Status))
            {
                Log("Detect complete, failed.", Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error);
                this.root.InstallState = InstallationState.Failed;
            }
        }

        void PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Contains is checked first so the indexer is not read for a missing variable. A
            // package whose id matches exactly (ordinal, case-sensitive) is planned with
            // RequestState.None and is therefore left out.
            if (ViewerBootstrapperApplication.Model.Engine.StringVariables.Contains("MbaNetfxPackageId") &&
                e.PackageId.Equals(ViewerBootstrapperApplication.Model.Engine.StringVariables["MbaNetfxPackageId"], StringComparison.Ordinal))
            {
                e.State = RequestState.None;
            }
        }

        void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (Hresult.Succeeded(e.Status))
            {
                // The current state is kept so ExecuteError can restore it after a cancelled
                // elevation prompt, and so ApplyComplete can detect that restore.
                this.root.PreApplyState = this.root.InstallState;
                this.root.InstallState = InstallationState.Applying;

                // Apply is started with the view's window handle, which must be set on the root
                // beforehand.
                ViewerBootstrapperApplication.Model.Engine.Apply(this.root.ViewWindowHandle);
            }
            else
            {
                this.root.InstallState = InstallationState.Failed;
            }
        }

        void ExecuteError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            // Serializes error handling on this instance. Once the user has confirmed cancelling,
            // every error is answered with Cancel.
            lock (this)
            {
                if (!this.root.Canceled)
                {
                    if (InstallationState.Applying == this.root.InstallState && 
                        1223 == e.ErrorCode) // user cancelled UAC prompt, return to original state
                    {
                        this.root.InstallState = this.root.PreApplyState;
                    }
                    else
                    {
                        // show error
                        this.Message = e.ErrorMessage;

                        // With any display mode other than Full, only Message is set and e.Result
                        // is left unchanged.
                        if (Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full == ViewerBootstrapperApplication.Model.Command.Display)
                        {
                            if (Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorType.HttpServerAuthentication == e.ErrorType ||
                                Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorType.HttpProxyAuthentication == e.ErrorType)
                            {
                                // Authentication failures are left to the engine to retry.
                                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.TryAgain;
                            }
                            else
                            {
                                // Show a message.

                                MessageBoxResult result = MessageBoxResult.None;
                                MessageBoxButton msgbox = MessageBoxButton.OK;


                                // The low four bits of UIHint choose the buttons. For example,
                                // 0x14 & 0xF = 4 gives YesNo. Any other value, such as 2, leaves
                                // OK.
                                switch (e.UIHint & 0xF)
                                {
                                    case 0:
                                        msgbox = MessageBoxButton.OK;
                                        break;
                                    case 1:
                                        msgbox = MessageBoxButton.OKCancel;
                                        break;
                                    case 3:
                                        msgbox = MessageBoxButton.YesNoCancel;
                                        break;
                                    case 4:
                                        msgbox = MessageBoxButton.YesNo;
                                        break;
                                }

                                result = MessageBoxResult.None;
                                // Invoke runs the box synchronously on the view's dispatcher
                                // thread, so result is set before the check below.
                                ViewerBootstrapperApplication.View.Dispatcher.Invoke(() => result = MessageBox.Show(ViewerBootstrapperApplication.View, e.ErrorMessage, "Sidexis 4 - Viewer", msgbox, MessageBoxImage.Error));

                                // True only for hints 0, 1, 3 and 4, whose numbers equal the
                                // chosen button enum. For hint 2, OK (0) differs, so e.Result is
                                // not touched. The copy is a cast of the enum's numeric value.
                                if ((e.UIHint & 0xF) == (int)msgbox)
                                {
                                    e.Result = (Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result)result;
                                }
                            }
                        }
                    }
                }
                else
                {
                    e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
                }
            }
        }

        void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // The raw apply status is kept on the model whether or not it succeeded.
            ViewerBootstrapperApplication.Model.Result = e.Status;

            Log("Check if restart is required.");
            if (e.Restart == ApplyRestart.RestartRequired || e.Restart == ApplyRestart.RestartInitiated)
            {
                Log("Restart is required, show message box.");
                // Runs on the view's dispatcher, so e.Result is already Restart before the check
                // below. That means the launch or close branch is skipped when a restart is
                // needed.
                ViewerBootstrapperApplication.View.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(ViewerBootstrapperApplication.View, "Setup needs to be restarted.", "Sidexis 4 - Viewer");
                    e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Restart;
                    ViewerBootstrapperApplication.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                }));
            }

            // Example: status 0 with Result None starts the executable after an install. A
            // negative status logs "Apply failed."
            if (Hresult.Succeeded(e.Status) && (e.Result == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Ok || e.Result == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.None))
            {
                Log("PlannedAction was: " + ViewerBootstrapperApplication.Model.PlannedAction);
                if(ViewerBootstrapperApplication.Model.PlannedAction == LaunchAction.Uninstall)
                {
                    Log("Uninstall applied.");
                    ViewerBootstrapperApplication.Dispatcher.Invoke(new Action(ViewerBootstrapperApplication.View.Close));
                }
                else
                {
                    Log("Going to start Sidexis and import DICOMDIR.");
                    ViewerBootstrapperApplication.Dispatcher.Invoke(new Action(this.LaunchSidexis));
                }
            }
            else
            {
                Log("Apply failed.", Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error);
            }


            // If ExecuteError already put back PreApplyState, that state is kept. Otherwise the
            // final state comes from the status sign alone.
            if (this.root.InstallState != this.root.PreApplyState)
            {
                this.root.InstallState = Hresult.Succeeded(e.Status) ? InstallationState.Applied : InstallationState.Failed;
            }
        }


        #endregion
    }
}
