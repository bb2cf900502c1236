#region Using Directives

using CustomBootstrapper.Tools;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using System;
using System.ComponentModel;

#endregion

namespace CustomBootstrapper.ViewModels
{
    /// <summary>
    /// View model of the progress shown while the engine applies: the overall percentage over the
    /// cache and execute phases and the package being worked on. Every progress callback answers
    /// the engine with Cancel once the user has confirmed cancelling (RootViewModel.Canceled).
    /// </summary>
    public class ProgressViewModel : PropertyNotifyBase
    {
        #region Fields

        readonly RootViewModel root;

        /// <summary>
        /// Guards phaseCount, cacheProgress and executeProgress across the engine callbacks.
        /// </summary>
        readonly object progressLock = new object();
        int phaseCount;
        int cacheProgress;
        int executeProgress;
        int progress;
        string message;

        #endregion

        #region Constructors

        public ProgressViewModel(RootViewModel root)
        {
            this.root = root;
            // InstallState changes are passed on as ProgressEnabled changes.
            this.root.PropertyChanged += this.RootPropertyChanged;

            ViewerBootstrapperApplication.Model.Bootstrapper.ApplyBegin += this.ApplyBegin;
            ViewerBootstrapperApplication.Model.Bootstrapper.ApplyPhaseCount += this.ApplyPhaseCount;
            ViewerBootstrapperApplication.Model.Bootstrapper.CacheAcquireProgress += this.CacheAcquireProgress;
            ViewerBootstrapperApplication.Model.Bootstrapper.CacheComplete += this.CacheComplete;
            ViewerBootstrapperApplication.Model.Bootstrapper.ExecutePackageBegin += this.ExecutePackageBegin;
            ViewerBootstrapperApplication.Model.Bootstrapper.ExecuteProgress += this.ExecuteProgress;
            ViewerBootstrapperApplication.Model.Bootstrapper.Progress += this.ApplyProgress;
            ViewerBootstrapperApplication.Model.Bootstrapper.ExecuteComplete += this.ExecuteComplete;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True while the engine applies, the only time progress is reported.
        /// </summary>
        public bool ProgressEnabled
        {
            get { return this.root.InstallState == InstallationState.Applying; }
        }

        /// <summary>
        /// Overall progress of the apply in percent (0 to 100).
        /// </summary>
        public int Progress
        {
            get { return this.progress; }

            set
            {
                if (this.progress != value)
                {
                    this.progress = value;
                    this.OnPropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// The package being installed or removed; empty outside the execute phase.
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

        #endregion

        #region Methods

        void RootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InstallState")
            {
                this.OnPropertyChanged("ProgressEnabled");
            }
        }

        /// <summary>
        /// Averages the two phases' percentages over the number of phases the engine announced
        /// (one when only executing, two when caching too).
        /// </summary>
        void UpdateProgress()
        {
            lock (this.progressLock)
            {
                // A phase count of 0, or none announced yet, counts as one phase, so the division
                // below never divides by zero.
                var phases = Math.Max(this.phaseCount, 1);
                // Integer average: two phases with cache 100 and execute 40 give 140 / 2 = 70; one
                // phase with both at 100 gives 200, capped at 100.
                this.Progress = Math.Min(100, (this.cacheProgress + this.executeProgress) / phases);
            }
        }

        Result ResultForEngine()
        {
            // Once root.Canceled is set, every callback that answers through this asks the engine
            // to cancel.
            return this.root.Canceled ? Result.Cancel : Result.Ok;
        }

        #endregion

        #region Bootstrapper event handlers

        void ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            lock (this.progressLock)
            {
                // Both percentages restart at 0 on each apply; phaseCount stays until the engine
                // announces a new one.
                this.cacheProgress = 0;
                this.executeProgress = 0;
            }

            this.Progress = 0;
            this.Message = string.Empty;
        }

        void ApplyPhaseCount(object sender, ApplyPhaseCountArgs e)
        {
            lock (this.progressLock)
            {
                this.phaseCount = e.PhaseCount;
            }
        }

        void CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (this.progressLock)
            {
                this.cacheProgress = e.OverallPercentage;
            }

            this.UpdateProgress();
            e.Result = this.ResultForEngine();
        }

        void CacheComplete(object sender, CacheCompleteEventArgs e)
        {
            lock (this.progressLock)
            {
                // Completion counts as 100 whatever percentage was last reported.
                this.cacheProgress = 100;
            }

            this.UpdateProgress();
        }

        void ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            // The package id is shown as it stands; ApplyBegin and ExecuteComplete clear it again.
            this.Message = e.PackageId;
            e.Result = this.ResultForEngine();
        }

        void ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (this.progressLock)
            {
                this.executeProgress = e.OverallPercentage;
            }

            this.UpdateProgress();
            e.Result = this.ResultForEngine();
        }

        void ApplyProgress(object sender, ProgressEventArgs e)
        {
            // The overall progress is not taken from this event; it only carries the cancel
            // answer.
            e.Result = this.ResultForEngine();
        }

        void ExecuteComplete(object sender, ExecuteCompleteEventArgs e)
        {
            lock (this.progressLock)
            {
                this.executeProgress = 100;
            }

            this.UpdateProgress();
            this.Message = string.Empty;
        }

        #endregion
    }
}
