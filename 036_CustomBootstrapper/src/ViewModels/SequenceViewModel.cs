using System.Windows;
using System.Windows.Threading;

using CustomBootstrapper.Controls;

namespace CustomBootstrapper.ViewModels
{
    /// <summary>
    /// the Burn pipeline can be used for basically any sequentiell process.
    /// It is possible to define actions for the 4 Events:
    ///     OnStartup,          //called while starting up the Bundle
    ///     OnDetectBegin,      //called while detecting installed packages, so called BootstrappApplication. Start the process.
    ///     OnPlanBegin,        //called while calulating what needs to be done
    ///     OnApplyBegin,       //called while being in action -> install, update, modify, uninstall
    ///                         //uninstall can't be performed with the bootstrapper, the upgrade codes are more important
    /// While the order of all languages must be equal, the Messages can vary over all lanuages
    /// </summary>
    public enum InstallationState
    {
        /// <summary>
        /// Members take the values 0 to 6 in declaration order. Inserting or reordering members
        /// changes the integers of the later ones.
        /// </summary>
        Initializing, //OnStartup - nothing performed, ready for the first begin
        Detecting,    //OnDetect - check for installed packages
        Waiting,      //OnPlan - calulating details
        Planning,     //OnPlan - calculating details failed
        Applying,     //OnApply - apply Msi, other arbitrary acts possible
        Applied,      //OnApply - successfully done
        Failed,       //OnApply - failure occured, can be retried
    }

    public enum DetectionState
    {
        /// <summary>
        /// Absent is the default value, 0, of a DetectionState field.
        /// </summary>
        Absent,
        Present,
        Newer
    }

    public enum Error
    {
        /// <summary>
        /// 1223 is the Win32 error code for an operation cancelled by the user. Keep it numeric so
        /// it can be compared with raw result codes.
        /// </summary>
        UserCancelled = 1223
    }
}
