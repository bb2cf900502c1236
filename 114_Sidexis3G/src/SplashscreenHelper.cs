using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO.MemoryMappedFiles;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Shell.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using System.Net.Sockets;

namespace Sidexis3G
{
    /// <summary>
    /// Static-only helper that runs the splash screen as a Windows Forms message loop on a separate
    /// task thread.
    /// </summary>
    internal abstract class SplashscreenHelper
    {
        #region Startup/shutdown

        public static void ShowSplashscreen()
        {
            // In silent mode no splash screen is shown and no exception handler is registered.
            if (!ApplicationMode.IsSilent)
            {
                // We put up an exception handler so that a thread exception in the splash screen won't blow
                // the process away if it can't be caught by the SplashScreen's handler. We don't care because 
                // this is running on a different thread. We set the unhandled exception mode to prevent the app
                // from throwing a more generic 'unhandled exception' message.
                // if a thread exception occurs in the Main.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += HandleSplashScreenThreadException;

                // Application.Run blocks, so it gets its own task. The culture is set inside that
                // task because CurrentUICulture is per thread.
                Task.Factory.StartNew(DoShowSplashScreen);
            }
        }

        #region DoShowSplashScreen

        private static void DoShowSplashScreen()
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = SidexisLocalization.GetUserCulture();
                Application.Run(new AnimatedSplashScreen());
            }
            catch (Exception exc)
            {
                // Logging failures are swallowed so a broken logger cannot turn a splash failure
                // into a crash on this thread.
                try
                {
                    var logger = LoggerService.GetInstance().GetLogger("DoShowSplashScreen");
                    logger.ErrorFormat("Exception on opening the splash screen.");
                    logger.Error(exc);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region CloseSplashscreen

        public static void CloseSplashScreen()
        {
            try
            {
                // Exit stops every Windows Forms message loop, which here is the splash screen's.
                // Any exception is logged, not rethrown, so shutdown continues.
                Application.Exit();
            }
            catch (Exception exc)
            {
                try
                {
                    var logger = LoggerService.GetInstance().GetLogger("CloseSplashScreen");
                    logger.ErrorFormat("Exception on closing the splash screen.");
                    logger.Error(exc);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Splashscreen exception handling

        private static void HandleSplashScreenThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                var logger = LoggerService.GetInstance().GetLogger("HandleSplashScreenThreadException");
                logger.ErrorFormat("Unhandled exception in splash screen.");
                logger.Error(e.Exception);
            }
            catch (Exception)
            {
            }

            // The handler unsubscribes itself before exiting, so it handles at most one exception
            // per subscription.
            Application.ThreadException -= HandleSplashScreenThreadException;
            Application.Exit();
        }

        #endregion

        #endregion
    }
}
