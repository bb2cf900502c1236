/*
 * Holds the install and detect state that the page and progress view models share, plus the window
 * commands and the language choice. Setting DetectState or InstallState raises PropertyChanged,
 * and the child view models, built with this instance in the constructor, react to it. Canceled is
 * set from a confirmation box and read by the engine error handler. PreApplyState carries the
 * state from before Apply between those handlers.
 */
#region Using Directives

using CustomBootstrapper.Tools;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

#endregion

namespace CustomBootstrapper.ViewModels
{
    using CustomBootstrapper.Tools;

    /// <summary>
    /// Root view model of the bootstrapper.
    /// </summary>
    public class RootViewModel : PropertyNotifyBase
    {
        #region Fields

        ICommand cancelCommand;
        ICommand closeCommand;
        bool canceled;
        InstallationState installState;
        DetectionState detectState;
        LanguageItem selectedLanguageItem;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the RootViewModel class.
        /// </summary>
        public RootViewModel()
        {
            // Both children receive this instance. InstallationViewModel subscribes to its
            // PropertyChanged right away, so this must run before any state is set.
            this.InstallationViewModel = new InstallationViewModel(this);
            this.ProgressViewModel = new ProgressViewModel(this);
        }
        #endregion

        #region Properties

        public IEnumerable<LanguageItem> LanguageItems
        {
            // A new array of five cultures, built from fixed LCIDs, is returned on every read.
            // Items from two reads are therefore different objects.
            get { return new LanguageItem[] { new LanguageItem(new CultureInfo(1033)), new LanguageItem(new CultureInfo(1031)), new LanguageItem(new CultureInfo(1034)), new LanguageItem(new CultureInfo(1036)), new LanguageItem(new CultureInfo(1040)) }; }
        }

        public LanguageItem SelectedLanguageItem
        {
            get { return this.selectedLanguageItem; }
            set
            {
                if (this.selectedLanguageItem != value)
                {
                    // The engine variable InstallLcid is written before the field. The value must
                    // not be null, since its CultureInfo is read.
                    ViewerBootstrapperApplication.Model.Engine.NumericVariables["InstallLcid"] = value.CultureInfo.LCID;
                    this.selectedLanguageItem = value;

                    this.OnPropertyChanged("SelectedLanguageItem");
                }
            }
        }

        public InstallationViewModel InstallationViewModel { get; }

        public ProgressViewModel ProgressViewModel { get; }

        public IntPtr ViewWindowHandle { get; set; }

        public ICommand CloseCommand
        {
            get { return this.closeCommand ?? (this.closeCommand = new RelayCommand(param => ViewerBootstrapperApplication.View.Close())); }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand ?? (this.cancelCommand = new RelayCommand(param =>
                {
                    // The confirmation result is written under a lock on this instance. Answering
                    // Yes makes the next engine error return Cancel.
                    lock (this)
                    {
                        this.Canceled = MessageBoxResult.Yes == MessageBox.Show(ViewerBootstrapperApplication.View, "Are you sure you want to cancel?", "Sidexis4 - Viewer", MessageBoxButton.YesNo, MessageBoxImage.Hand);
                    }
                }, param => this.InstallState == InstallationState.Applying));
            }
        }

        public bool CancelEnabled
        {
            get { return this.CancelCommand.CanExecute(this); }
        }

        public bool Canceled
        {
            get { return this.canceled; }

            set
            {
                if (this.canceled != value)
                {
                    this.canceled = value;

                    this.OnPropertyChanged("Canceled");
                }
            }
        }

        public DetectionState DetectState
        {
            get { return this.detectState; }

            set
            {
                if (this.detectState != value)
                {
                    this.detectState = value;
                    this.OnPropertyChanged("DetectState");
                    // CancelEnabled is raised with both states so its binding re-reads the command
                    // predicate.
                    this.OnPropertyChanged("CancelEnabled");
                }
            }
        }

        public InstallationState InstallState
        {
            get { return this.installState; }

            set
            {
                if (this.installState != value)
                {
                    this.installState = value;
                    this.OnPropertyChanged("InstallState");
                    this.OnPropertyChanged("CancelEnabled");
                }
            }
        }

        /// <summary>
        /// Written by PlanComplete just before Apply. Compared and restored by the error and
        /// apply-complete handlers.
        /// </summary>
        public InstallationState PreApplyState { get; set; }

        #endregion
    }
}
