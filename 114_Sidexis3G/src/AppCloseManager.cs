/*
 * Runs a close workflow in place of a window's default handling of one system command on the
 * application's main window. HookUpCloseHandler must be called once MainWindow has a handle, since
 * it attaches WndProc to that window's HwndSource. A matching message queues the workflow on a
 * thread pool thread and is marked handled. Dispose removes the hook and disposes the source, and
 * the _isDisposed flag makes repeat calls do nothing.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using System.Security;
using System.Windows;
using System.Windows.Interop;
using System.IO.MemoryMappedFiles;
using System.Security.Permissions;
using System.Threading;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Shell.Contracts;
using System.Net.Sockets;

namespace Sidexis3G
{
    internal sealed class AppCloseManager : IDisposable
    {
        #region Fields

        private readonly Application _application;
        private readonly Func<CloseApplicationWorkflow> _closeApplicationWorkflow;
        private bool _isDisposed;
        private HwndSource _source;

        #endregion

        #region Constructor

        public AppCloseManager(Application application, Func<CloseApplicationWorkflow> closeApplicationWorkflow)
        {
            _application = application;
            _closeApplicationWorkflow = closeApplicationWorkflow;
        }

        #endregion

        #region Methods

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 274)
            {
                // Masking clears the low four bits before comparing, so a wParam of 61538 still
                // gives 61536 and matches.
                var systemCommand = 65520 & wParam.ToInt32();
                if (systemCommand == 61536)
                {
                    // The workflow runs off the UI thread, and setting handled stops the window's
                    // own processing of this command; every other message passes through with a
                    // zero result.
                    ThreadPool.QueueUserWorkItem(ExecuteCloseWorkflow);
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            // The null check covers HookUpCloseHandler never having been called or FromHwnd
            // returning no source.
            var source = _source;
            if (source != null)
            {
                source.RemoveHook(WndProc);
            }
            if (disposing)
            {
                var disposableSource = _source;
                if (disposableSource != null)
                {
                    disposableSource.Dispose();
                }
            }
            _isDisposed = true;
        }

        #endregion

        #region Public Methods

        public void HookUpCloseHandler()
        {
            _source = HwndSource.FromHwnd(new WindowInteropHelper(_application.MainWindow).Handle);
            _source?.AddHook(WndProc);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Each matching message gets a fresh workflow from the factory, and ExecuteIfPossible is
        /// passed null.
        /// </summary>
        void ExecuteCloseWorkflow(object workItem) => _closeApplicationWorkflow.Invoke().ExecuteIfPossible(null);
    }
}
