/*
 * Shows a topmost progress window while something loads and returns a disposable whose disposal
 * closes it again. With startSecondUiThread, the window is built in a second application domain on
 * its own STA thread, so it keeps responding while the calling UI thread is blocked. The screen
 * centre and the silent flag reach that domain through SetData and GetData.
 * InitializeLoadNorvalinAppDomain then runs there through DoCallBack and starts a thread that
 * pumps its own dispatcher. Without it, and only when not silent, the view is shown directly on
 * the calling thread. OnOverlayDisposed, attached to the returned overlay's Disposed event, shuts
 * down whichever window was opened.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Sidexis.Business.Common.Contracts;
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Application = System.Windows.Application;
using Point = System.Windows.Point;

namespace Evvovik.Api.Planning.Progress
{
    /// <summary>
    /// Utility class which manages the visibility of the overlay window covering the main application window.
    /// </summary>
    public class LoadNorvalinProgressController
    {
        /// <summary>
        /// Created on the first second-thread request and reused by every later one, so its SetData
        /// values and event handlers come from that first call only.
        /// </summary>
        private static AppDomain _loadNorvalinAppDomain;
        /// <summary>
        /// Static fields are per application domain, so this is set and read inside the secondary
        /// domain's copy; each new progress thread overwrites it, and only the latest dispatcher is
        /// shut down.
        /// </summary>
        private static System.Windows.Threading.Dispatcher _progressDispatcher;
        
        private readonly ILogger _logger;
        /// <summary>
        /// Set only on the same-thread, non-silent path; OnOverlayDisposed closes it and clears it.
        /// </summary>
        private LoadNorvalinProgressView _loadNorvalinProgressView;

        public LoadNorvalinProgressController(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Shows the load norvalin progress.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="startSecondUiThread">If true, the load norvalin progress controller will create a seperate application domain
        /// for loading and showing the load norvalin progress window. This is required when norvalin loading does block the ui for some time.</param>
        public IDisposable ShowLoadNorvalinProgress(string message, bool startSecondUiThread)
        {
            // Stays null when there is no current application or main window; the secondary domain
            // then gets no position and the view keeps its default startup location.
            Point? mainWindowPosition = null;
            if (Application.Current?.MainWindow != null)
            {
                // Uses the working area of the screen holding the main window, not the window's
                // bounds; e.g. X=1920, Y=0, W=1920, H=1040 gives a centre of (2880, 520).
                Rectangle mainWindowRect =
                    System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle).WorkingArea;
                mainWindowPosition = new Point(mainWindowRect.X + mainWindowRect.Width / 2.0,
                    mainWindowRect.Y + mainWindowRect.Height / 2.0);
            }

            if (startSecondUiThread)
            {
                _logger.Info("Create a seperate application domain in order to host the norvalin .");

                if (_loadNorvalinAppDomain == null)
                {
                    _loadNorvalinAppDomain = CreateLoadNorvalinAppDomain();

                    _loadNorvalinAppDomain.SetData("IsSilent", ApplicationMode.IsSilent);
                    if (mainWindowPosition.HasValue)
                    {
                        _loadNorvalinAppDomain.SetData("MainWindowCenterPosition", mainWindowPosition);
                    }

                    _loadNorvalinAppDomain.UnhandledException += CurrentDomain_UnhandledException;
                    _loadNorvalinAppDomain.AssemblyResolve += DsDomain_AssemblyResolve;
                }

                // DoCallBack only starts the progress thread in the other domain and returns, so
                // this call does not wait for the window to appear.
                _loadNorvalinAppDomain.DoCallBack(new CrossAppDomainDelegate(InitializeLoadNorvalinAppDomain));
            }
            else if (!ApplicationMode.IsSilent)
            {
                _logger.Info("Application is not in silent mode: show Norvalin Progress View");
                _loadNorvalinProgressView = new LoadNorvalinProgressView();
                _loadNorvalinProgressView.ViewModel = new LoadNorvalinProgressViewModel();
                _loadNorvalinProgressView.Show();
            }

            // Returned on every path, even in silent mode where nothing is shown, so callers can
            // always dispose it.
            LoadNorvalinProgressOverlayControl overlayControl = new LoadNorvalinProgressOverlayControl();
            overlayControl.Disposed += OnOverlayDisposed;
            return overlayControl;
        }

        private static AppDomain CreateLoadNorvalinAppDomain()
        {
            return AppDomain.CreateDomain("LoadNorvalinAppDomain");
        }

        private static Assembly DsDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return ExternalAssemblyResolver.Instance.OnAssemblyResolve(sender, args);
        }
        
        private static void InitializeLoadNorvalinAppDomain()
                {
            // Culture and position are read on the calling thread before the new thread starts,
            // then handed to it through this object.
            var data = new UiThreadContext
                       {
                mainWindowCenterPosition = TryGetMainWindowCenterPosition(),
                appCulture = CultureInfo.CurrentUICulture
                       };

            try
            {
                // If the key was never set, GetData yields null and the unboxing cast throws,
                // which falls back to false.
                data.isSilentMode = (bool)AppDomain.CurrentDomain.GetData("IsSilent");
            }
            catch (Exception)
            {
                data.isSilentMode = false;
            }

            Thread loadNorvalinThread = new Thread(delegate()
                {
                    // Only one Application may exist per domain; when the domain is reused it
                    // already has one, app stays null, and a plain dispatcher loop is run instead.
                    var app = Application.Current == null ? new Application() : null;
                    _progressDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    //use the ui culture of the main thread, so the culture will be available in all resources of the ui
                    CultureInfo.CurrentUICulture = data.appCulture;

                    LoadNorvalinProgressView loadNorvalinProgressView = new LoadNorvalinProgressView();
                    loadNorvalinProgressView.ViewModel = new LoadNorvalinProgressViewModel();

               // Closing the window shuts down its dispatcher, which ends the Run call below and
               // lets the thread exit.
               loadNorvalinProgressView.Closed += delegate
                                               {
                   loadNorvalinProgressView.Dispatcher.InvokeShutdown();
               };

               if (!data.isSilentMode)
               {
                   if (data.mainWindowCenterPosition.HasValue)
                   {
                       loadNorvalinProgressView.WindowStartupLocation = WindowStartupLocation.Manual;

                       // Positioning waits for Loaded because ActualWidth and ActualHeight are
                       // only known after layout; e.g. X=1440, ActualWidth=400 and DpiScaleX=1.5
                       // give Left=(1440-200)/1.5≈826.7.
                       void LoadNorvalinProgressLoaded(object sendert, RoutedEventArgs e)
                       {
                           loadNorvalinProgressView.Loaded -= LoadNorvalinProgressLoaded;

                           if (loadNorvalinProgressView.WindowStartupLocation == WindowStartupLocation.Manual)
                           {
                               var dpiScale = VisualTreeHelper.GetDpi(loadNorvalinProgressView);
                               Point mainWindowScreenCenterPosition = data.mainWindowCenterPosition.Value;
                               loadNorvalinProgressView.Left = (mainWindowScreenCenterPosition.X - loadNorvalinProgressView.ActualWidth / 2d) / dpiScale.DpiScaleX;
                               loadNorvalinProgressView.Top = (mainWindowScreenCenterPosition.Y - loadNorvalinProgressView.ActualHeight / 2d) / dpiScale.DpiScaleY;
                           }
                       }
                       loadNorvalinProgressView.Loaded += LoadNorvalinProgressLoaded;
                   }

                   loadNorvalinProgressView.Topmost = true;

                   loadNorvalinProgressView.Show();

                   if (app != null)
                   {
                       // Made the main window so that app.Run below has a window to run with.
                       app.MainWindow = loadNorvalinProgressView;
                   }
               }

                // Blocks this thread until the dispatcher is shut down, either from Closed or from
                // CloseLoadNorvalinAppDomain.
                if (app != null)
                {
                    app.Run();
                }
                else
                {
                    System.Windows.Threading.Dispatcher.Run();
                }
            });
            // WPF windows require an STA thread.
            loadNorvalinThread.SetApartmentState(ApartmentState.STA);
            loadNorvalinThread.Start();
        }
        
        /// <summary>
        /// Yields null when the key is absent or reading it fails.
        /// </summary>
        private static Point? TryGetMainWindowCenterPosition()
        {
            try
            {
                return (Point?)AppDomain.CurrentDomain.GetData("MainWindowCenterPosition");
            }
            catch
            {
                return null;
            }
        }
        
        private static void CurrentDomain_UnhandledException(object sender, object exceptionEventargs)
        {
        }

        private static void CloseLoadNorvalinAppDomain()
        {
            // Runs in the secondary domain, where the stored dispatcher belongs to the latest
            // progress thread.
            _progressDispatcher?.InvokeShutdown();
        }
        
        /// <summary>
        /// The secondary domain is told to shut down before the local view is closed; failures are
        /// logged, not rethrown, so disposing the overlay does not throw.
        /// </summary>
        private void OnOverlayDisposed(object sender, EventArgs args)
        {
            try
            {
                if (_loadNorvalinAppDomain != null)
                {
                    _loadNorvalinAppDomain.DoCallBack(new CrossAppDomainDelegate(CloseLoadNorvalinAppDomain));
                }

                if (_loadNorvalinProgressView != null)
                {
                    _loadNorvalinProgressView.Close();
                    _loadNorvalinProgressView = null;
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        /// <summary>
        /// Carries values captured in the secondary domain into the progress thread's delegate.
        /// </summary>
        private sealed class UiThreadContext
        {
            public CultureInfo appCulture;
            public bool isSilentMode;
            public Point? mainWindowCenterPosition;
        }
    }
}
