/*
 * Coordinates drawing of a Scene through an IRenderDevice so that only one thread at a time owns
 * the engine, and hands UI-thread work across while another thread holds it. GetExclusiveAccess
 * returns an IRenderEngineLock token whose Dispose releases the engine and wakes the UI thread. A
 * waiting UI thread gets priority over other threads, and instead of blocking it runs Job objects
 * that the lock holder posts through UiInvokeDuringExclusiveAccess. RenderCore runs per-frame
 * setup on the UI thread, then draws the scene on the calling thread under a device lock shared by
 * all instances, timing the frame. Subclasses supply the drawing primitives and the
 * device-specific begin, finish and initialization steps.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;
using Dimension = VelnoLin.Tools.CppCliLib.Dimension;
using Pen = Evvovik.Quatato.Utilities.Pen;
using System.Windows.Threading;
using VelnoLin.Tools.CppCliLib;


namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Callers take a token from GetExclusiveAccess and keep it for the methods that take an
    /// IRenderEngineLock; Initialize must succeed before RenderCore draws anything.
    /// </summary>
    public abstract class RenderEngine : IDisposable
    {
        #region thread safety

        /// <summary>
        /// Unique per instance, counted from 1 across all engines through Interlocked.Increment on
        /// _instanceCount; used only to tag log lines.
        /// </summary>
        protected readonly int InstanceNo;
        private static readonly ILog Logger = LogManager.GetLogger(typeof(RenderEngine));
        /// <summary>
        /// Static, so RenderCoreExecute of every engine instance in the process serializes on it,
        /// not just repeated calls on one engine.
        /// </summary>
        private static readonly object _directXDeviceLock = new object();
        private static int _instanceCount;
        /// <summary>
        /// Captured from Dispatcher.CurrentDispatcher when the type is first initialized, so it is
        /// the dispatcher of whichever thread first touches RenderEngine;
        /// UiInvokeDuringExclusiveAccess marshals to it, while GetExclusiveAccess checks
        /// m_Device.Dispatcher instead.
        /// </summary>
        private static readonly Dispatcher UIDispatcher = Dispatcher.CurrentDispatcher;

        #region lock coordination
        /// <summary>
        /// Guards only _renderTimeRenderState, so the multi-field struct is always copied as a
        /// whole and never read half-written.
        /// </summary>
        private readonly object renderStateLock = new object();

        /// <summary>
        /// Used to prevent nested invocation.
        /// </summary>
        private readonly object _engineLock;

        /// <summary>
        /// Used to coordinate the handoff of exclusive access to the calling thread and the UI.
        /// </summary>
        // also used to lock _jobForUiThread
        private readonly object _coordinationLock;

        /// <summary>
        /// Changing the value is synchronized with the _uiThreadWantsExclusiveAccessLock object.
        /// </summary>
        private bool _uiThreadWantsExclusiveAccess;

        /// <summary>
        /// Also the monitor that non-UI threads in GetExclusiveAccess wait on until the UI thread
        /// has taken the engine lock and pulses it.
        /// </summary>
        private readonly object _uiThreadWantsExclusiveAccessLock;

        private readonly object _jobForUiThreadLock;

        /// <summary>
        /// Set by the lock holder, executed by the UI thread, then cleared again by the lock
        /// holder; at most one job is pending at a time, guarded by _coordinationLock.
        /// </summary>
        private Job _jobForUiThread;

        /// <summary>
        /// Signalled by the lock holder once it has read and nulled _jobForUiThread; the UI thread
        /// waits for it so it does not find and run the same job again.
        /// </summary>
        private readonly AutoResetEvent _uiJobCleared;
        /// <summary>
        /// Signalled by the UI thread after Job.Execute returns, telling the posting thread that
        /// Result or Error is ready.
        /// </summary>
        private readonly AutoResetEvent _uiJobDone;
        #endregion

        #endregion

        protected IRenderDevice m_Device;
        protected Scene m_Scene;
        
        /// <summary>
        /// For caching chosen render engine state. Used to find out if a new image buffer is needed.
        /// </summary>
        private RenderEngineState _renderTimeRenderState;

        /// <summary>
        /// A value type, so CurrentEngineSetup hands out copies and callers cannot change the
        /// cached state through them.
        /// </summary>
        public struct RenderEngineState
        {
            public readonly Dimension FramebufferDimension;
            public readonly double SceneResolution;
            public readonly Vector ScenePanning;
            public readonly double SceneZoomFactor;
            public readonly int CameraStateHash;
        }

        /// <summary>
        /// Set by Dispose(bool) before any cleanup, so a second Dispose call returns at once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initialize moves Uninitialized to Initialized or Failed; only Deinitialize returns to
        /// Uninitialized, so a Failed engine ignores Initialize until it is deinitialized.
        /// </summary>
        public enum InitializationState
        {
            Uninitialized,
            Initialized,
            Failed
        }

        public delegate void RenderThreadExceptionHandler(RenderEngine engine, Exception ex);

        /// <summary>
        /// Reused for every frame of this instance and restarted inside the device lock in
        /// RenderCoreExecute.
        /// </summary>
        private readonly Stopwatch _stopWatch;
        
        private InitializationState m_State = InitializationState.Uninitialized;
        public InitializationState State
        {
            get { return m_State; }
            private set
            {
                m_State = value;
            }
        }

        public static bool FilterInputEvents { get; set; }

        private bool m_DisplayFrametime;
        /// <summary>
        /// When true, RenderCoreExecute draws a timing line at x 10 and y equal to the
        /// framebuffer's Y extent minus 15.
        /// </summary>
        public bool DisplayFrametime
        {
            get { return m_DisplayFrametime; }
            set
            {
                if (m_DisplayFrametime != value)
                {
                    m_DisplayFrametime = value;
                }
            }
        }

        private TimeSpan m_LastFrametime;
        /// <summary>
        /// Time from BeginRendering through the scene pass of the last frame that got past
        /// BeginRendering; frames skipped there leave it unchanged.
        /// </summary>
        public TimeSpan LastFrametime
        {
            get { return m_LastFrametime; }
            private set
            {
                m_LastFrametime = value;
            }
        }

        private static EventHandler<RenderingStateChangingEventArgs> s_RenderingStateChanging;
        private EventHandler m_SceneChangedEvent;

        public event EventHandler SceneChangedEvent
        {
            // Lock-free add and remove: the combined delegate is stored only if the field still
            // holds the delegate it was built from, otherwise the loop retries with the value
            // another thread stored.
            add
            {
                EventHandler currentHandler = m_SceneChangedEvent;
                EventHandler expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    var newHandler = (EventHandler) Delegate.Combine(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref m_SceneChangedEvent, newHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
            remove
            {
                EventHandler currentHandler = m_SceneChangedEvent;
                EventHandler expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    var newHandler = (EventHandler) Delegate.Remove(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref m_SceneChangedEvent, newHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
        }

        /// <summary>
        /// Static, so subscribers receive state changes from every engine instance; it uses the
        /// same compare-and-retry pattern as SceneChangedEvent.
        /// </summary>
        public static event EventHandler<RenderingStateChangingEventArgs> RenderingStateChanging
        {
            add
            {
                EventHandler<RenderingStateChangingEventArgs> currentHandler = s_RenderingStateChanging;
                EventHandler<RenderingStateChangingEventArgs> expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    var newHandler = (EventHandler<RenderingStateChangingEventArgs>) Delegate.Combine(expectedHandler, value);
                    currentHandler =
                        Interlocked.CompareExchange(ref s_RenderingStateChanging, newHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
            remove
            {
                EventHandler<RenderingStateChangingEventArgs> currentHandler = s_RenderingStateChanging;
                EventHandler<RenderingStateChangingEventArgs> expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    var newHandler =
                        (EventHandler<RenderingStateChangingEventArgs>) Delegate.Remove(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref s_RenderingStateChanging, newHandler, expectedHandler);
                } while (currentHandler != expectedHandler);
            }
        }

        /// <summary>
        /// Reads the field once into a local so a concurrent remove cannot null it between the
        /// check and the call; the sender is null because the event is static.
        /// </summary>
        private static void NotifyRenderingStateChanging(RenderingStateChangingEventArgs e)
        {
            EventHandler<RenderingStateChangingEventArgs> eventHandler = s_RenderingStateChanging;
            if (eventHandler != null)
            {
                eventHandler(null, e);
            }
        }

        public static RenderThreadExceptionHandler RenderThreadExceptionRaised;

        #region default implementations

        #region drawing

        public abstract void Render();
        public abstract BitmapSource RenderToBitmapSource(IRenderEngineLock lockToken, Vector screenOffset);
        public abstract Texture2D CreateTexture2D();
        public abstract Point3D FramebufferToWorld(Point3D viewportCoord);
        public abstract Point3D OrthographicClipSpacePositionToWorld(Point3D point3D, Matrix3D orthoProj);
        public abstract Point3D WorldToOrthographicClipSpace(Point3D worldPos, Matrix3D orthoProj);
        public abstract Point3D WorldToFramebuffer(Point3D worldCoord);

        public abstract void RenderFilledCircle(Point3D center, Pen pen);
        public abstract void RenderFilledQuadrangle(Point3D center, Pen pen);
        public abstract void RenderScreenFilledQuadrangle(Point3D center, Pen pen);

        public abstract void RenderLine(Point3D start, Point3D end, Pen pen);
        public abstract void RenderLine(Point start, Point end, Pen pen);
        public abstract void RenderLineSet(LineSetCLI lineset, Pen pen, Matrix3D modelToWorld); 
        public abstract void RenderPolygon(PolygonCliFloat polygon, Pen pen, Matrix3D modelToWorld, RenderModes3D renderMode);
        public abstract void RenderLines(System.Collections.Generic.IList<Point3D> points, LineRenderMode mode, Pen pen);
        public abstract void RenderLines(System.Collections.Generic.IList<Point> points, LineRenderMode mode, Pen pen);
        public abstract void RenderPoints(System.Collections.Generic.IList<Point3D> points, Pen pen);

        public abstract void RenderText(string text, Point pos, Typeface typeface, double size, ArgbColor color);
        public abstract void RenderText(string text, Point pos, Typeface typeface, double size, ArgbColor color, Matrix3D transformation);
        public abstract void RenderText(string text, Rect rect, Typeface typeface, double size, ArgbColor color, Matrix3D transformation);
        public abstract Size CalculateTextRect(string text, Typeface typeface, double size, int maxWidth = 0);
        /// <summary>
        /// Convenience overload, used by the frame-time overlay: white 10-unit Helvetica with no
        /// transformation.
        /// </summary>
        public void RenderText(string text, Point pos)
        {
            RenderText(text, pos, new Typeface("Helvetica"), 10, new ArgbColor(Colors.White), Matrix3D.Identity);
        }

        /// <summary>
        /// Renders the given texture on the plane given by the three points p, p+u and p+v.
        /// </summary>
        /// 
        public abstract void RenderTexture2D(Texture2D texture, Point3D p, Vector3D u, Vector3D v);
        public abstract void RenderTexture2D(Texture2D texture, Point3D p, Vector3D u, Vector3D v, TextureFilterType magInterpolation, TextureFilterType minInterpolation, TextureFilterType mipInterpolation);

        #endregion

        /// <summary>
        /// Returning false makes RenderCoreExecute skip the scene pass, FinishRendering and
        /// PostFinishRendering for the frame; offscreen is the negation of RenderCore's
        /// updateImageBuffer.
        /// </summary>
        protected abstract bool BeginRendering(IRenderEngineLock engineLockToken, bool offscreen);

        protected abstract void FinishRendering(IRenderEngineLock engineLockToken);
        
        /// <summary>
        /// Called after the shared device lock is released; updateImageBuffer is the value passed
        /// to RenderCore.
        /// </summary>
        protected abstract void PostFinishRendering(IRenderEngineLock engineLockToken, bool updateImageBuffer);

        protected abstract void OnDeinitialize();
        protected abstract void OnInitialize();

        /// <summary>
        /// Invoked on the UI thread from RenderCoreInit, and only for frames that update the image
        /// buffer.
        /// </summary>
        public abstract void OnSetupCamera(IRenderEngineLock lockToken, VelnoLin.Tools.Visualization.CompiledCamera camera);

        public abstract int GetMaxSupportedTextureWidth();
        public abstract int GetMaxSupportedTextureHeight();
        public abstract void PrepareForApplicationShutdown();
        #endregion

        #region constructors

        /// <summary>
        /// Creates all synchronization objects up front; the engine starts Uninitialized, so
        /// Initialize must run before RenderCore draws anything.
        /// </summary>
        protected RenderEngine(IRenderDevice device)
        {
            _engineLock = new object();
            _coordinationLock = new object();
            _uiThreadWantsExclusiveAccessLock = new object();
            _jobForUiThreadLock = new object();
            _uiJobCleared = new AutoResetEvent(false);
            _uiJobDone = new AutoResetEvent(false);
            InstanceNo = Interlocked.Increment(ref _instanceCount);
                m_Device = device;
                _stopWatch = new Stopwatch();

            Logger.DebugFormat("Instance {0}: ctor completed", InstanceNo);
        }


        #region The heart and soul of the render engine

        /// <summary>
        /// Setting raises SceneChangedEvent synchronously on the setting thread, even when the same
        /// scene is assigned again.
        /// </summary>
        public Scene Scene
        {
            get { return m_Scene; }
            internal set
            {
                m_Scene = value;

                var eh_ = m_SceneChangedEvent;
                if (eh_ != null)
                    eh_(this, EventArgs.Empty);
            }
        }

        public IRenderDevice Device
        {
            get { return m_Device; }
        }

        /// <summary>
        /// Copies the struct under renderStateLock in both directions; subclasses publish a new
        /// value through the protected setter.
        /// </summary>
        public RenderEngineState CurrentEngineSetup
        {
            get
            {
                RenderEngineState res;
                lock (renderStateLock)
                {
                    res = _renderTimeRenderState;
                }
                return res;
            }
            protected set
            {
                lock (renderStateLock)
                {
                    _renderTimeRenderState = value;
                }
            }
        }

        /// <summary>
        /// Does nothing unless Uninitialized. If OnInitialize throws, State becomes Failed and the
        /// exception propagates; later calls then return silently until Deinitialize runs.
        /// </summary>
        public void Initialize()
        {
            if (State != InitializationState.Uninitialized)
            {
                return;
            }
            try
            {
                OnInitialize();
            }
            catch (Exception)
            {
                State = InitializationState.Failed;
                throw;
            }
            State = InitializationState.Initialized;
        }

        /// <summary>
        /// From Failed, OnDeinitialize is skipped because initialization never completed;
        /// exceptions from OnDeinitialize are logged and swallowed, and State always ends as
        /// Uninitialized.
        /// </summary>
        public void Deinitialize()
        {
            Logger.Debug("Deinitialize() called");

            if (State != InitializationState.Uninitialized)
            {
                try
                {
                    if (State == InitializationState.Initialized)
                    {
                        OnDeinitialize();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Failunre on deinitialization", ex);
                }
                finally
                {
                    State = InitializationState.Uninitialized;
                }
            }
        }

        /// <summary>
        /// Checks only for non-null references and does not look at State.
        /// </summary>
        public bool IsInfrastructureReady()
        {
            return m_Device != null && m_Scene != null;
        }

        /// <summary>
        /// Blocks until the calling thread owns _engineLock and returns a token that releases it on
        /// Dispose. The UI thread, recognized through m_Device.Dispatcher, raises
        /// _uiThreadWantsExclusiveAccess so other threads hold back. While the lock is busy, it
        /// sleeps on _coordinationLock rather than blocking on the lock, so the current holder can
        /// still hand it jobs.
        /// </summary>
        public IRenderEngineLock GetExclusiveAccess()
        {
            var monitorLockToken = new MonitorLockToken(_engineLock, _coordinationLock);

            if (m_Device.Dispatcher.CheckAccess())
            {
                lock (_uiThreadWantsExclusiveAccessLock)
                {
                    // The flag is still set only while the UI thread is inside the loop below, for
                    // example running a job for the lock holder; that holder already owns the
                    // engine, so a no-op token is returned instead of deadlocking.
                    if (_uiThreadWantsExclusiveAccess)
                    {
                        return new ReentrancyLockToken();
                    }
                    _uiThreadWantsExclusiveAccess = true;
                }

                while (true)
                {
                    Job job;

                    lock (_coordinationLock)
                    {
                        // Rechecked after each wake-up: a pulse comes either from a token's
                        // Dispose, when the lock may now be free, or from a posted job.
                        while (_jobForUiThread == null)
                        {
                            // TryEnter does not block; on failure _lockTaken stays false, so the
                            // same token can try again on the next pass.
                            IRenderEngineLock res = monitorLockToken.TryEnter();
                            if (monitorLockToken.LockTaken)
                            {
                                // Clears the flag and wakes non-UI threads waiting at the end of
                                // this method, now that the UI thread owns the lock.
                                lock (_uiThreadWantsExclusiveAccessLock)
                                {
                                    _uiThreadWantsExclusiveAccess = false;
                                    Monitor.Pulse(_uiThreadWantsExclusiveAccessLock);
                                }
                                return res;
                            }
                            // Releases _coordinationLock while waiting, which lets
                            // UiInvokeDuringExclusiveAccess post a job and pulse.
                            Monitor.Wait(_coordinationLock);
                        }

                        job = _jobForUiThread;
                    }

                    // Runs outside _coordinationLock; exceptions are captured inside the job
                    // rather than thrown here.
                    job.Execute();

                    _uiJobDone.Set();

                    // Waits until the posting thread has read the result and nulled the job, so
                    // the next pass does not run it twice.
                    _uiJobCleared.WaitOne();
                }
            }

            // Non-UI threads defer to a waiting UI thread, then block on the engine lock like any
            // monitor.
            lock (_uiThreadWantsExclusiveAccessLock)
            {
                while (_uiThreadWantsExclusiveAccess)
                {
                    Monitor.Wait(_uiThreadWantsExclusiveAccessLock);
                }
            }

            // Blocks; non-UI threads get no ordering among themselves beyond the monitor's own.
            return monitorLockToken.Enter();
        }

        /// <summary>
        /// Adapts an Action to the generic overload, with null as the result.
        /// </summary>
        protected void UiInvokeDuringExclusiveAccess(IRenderEngineLock engineLockToken, Action jobToDo)
        {
            UiInvokeDuringExclusiveAccess<object>(engineLockToken, () =>
            {
                jobToDo();
                return null;
            });
        }

        /// <summary>
        /// Runs jobToDo on the UI thread while the caller holds the engine lock, and returns its
        /// result. The UI thread may be waiting in GetExclusiveAccess for that very lock. So the
        /// method polls: if the UI thread is waiting, the job is handed over directly; otherwise it
        /// is queued with BeginInvoke and checked every 5 ms.
        /// </summary>
        protected T UiInvokeDuringExclusiveAccess<T>(IRenderEngineLock engineLockToken, Func<T> jobToDo)
        {
            engineLockToken.AssertLockIsTaken("UiInvokeDuringExclusiveAccess");
            // Already on the UI thread, so the job runs inline.
            if (UIDispatcher.CheckAccess())
            {
                return jobToDo();
            }
            DispatcherOperation operation = null;
            while (true)
            {
                bool uiThreadWantsExclusiveAccess;
                lock (_uiThreadWantsExclusiveAccessLock)
                {
                    uiThreadWantsExclusiveAccess = _uiThreadWantsExclusiveAccess;
                }

                if (uiThreadWantsExclusiveAccess)
                {
                    // A BeginInvoke queued before the UI thread started waiting is aborted, so the
                    // job does not also run later from the dispatcher queue.
                    if (operation != null)
                    {
                        operation.Abort();
                    }
                    lock (_coordinationLock)
                    {
                        _jobForUiThread = new Job(() => jobToDo());
                        Monitor.Pulse(_coordinationLock);
                    }

                    // Blocks until the UI thread has executed the job inside GetExclusiveAccess.
                    _uiJobDone.WaitOne();

                    T res = default(T);
                    ExceptionDispatchInfo error;

                    lock (_coordinationLock)
                    {
                        error = _jobForUiThread.Error;
                        if (error == null)
                        {
                            // Result is an object, so a value-type T is unboxed here; skipped on
                            // error, leaving res at default.
                            res = (T) _jobForUiThread.Result;
                        }
                        _jobForUiThread = null;
                    }

                    // Lets the UI thread leave its wait and look for the lock or the next job.
                    _uiJobCleared.Set();

                    if (error != null)
                    {
                        // Rethrows on this thread with the original stack trace of the exception
                        // raised on the UI thread.
                        error.Throw();
                    }
                    
                    return res;
                }

                // Queued only once; later passes keep waiting on the same operation.
                if (operation == null)
                {
                    operation = UIDispatcher.BeginInvoke(jobToDo);
                }
                // A UI thread waiting in GetExclusiveAccess runs jobs only through the handoff, so
                // the flag is rechecked every 5 ms instead of waiting on the operation
                // indefinitely.
                if (operation.Wait(TimeSpan.FromMilliseconds(5)) == DispatcherOperationStatus.Completed)
                {
                    return (T) operation.Result;
                }
            }
        }

        /// <summary>
        /// Raises RenderingStateChanging on the UI thread while the caller holds the engine lock;
        /// the caller blocks until all handlers have returned.
        /// </summary>
        public void NotifyRenderingStateChangingDuringExclusiveAccess(IRenderEngineLock engineLockToken,
            RenderingStateChangingEventArgs.RenderingState upcomingState, Scene scene, TimeSpan time)
        {
            UiInvokeDuringExclusiveAccess(engineLockToken, () =>
            {
                var eventArgs = new RenderingStateChangingEventArgs(upcomingState, scene, time);
                NotifyRenderingStateChanging(eventArgs);
            });
        }

        /// <summary>
        /// Posts an Idle notification at Send priority without waiting for it. If an earlier one is
        /// still pending or executing, no new one is queued, so repeated calls coalesce. The scene
        /// is null and the time is TimeSpan.MinValue.
        /// </summary>
        public static void StaticNotifyRenderingStateIdle()
        {
            lock (_lastIdleNotifyOperationLock)
            {
                if (_lastIdleNotifyOperation == null ||
                    _lastIdleNotifyOperation.Status == DispatcherOperationStatus.Completed ||
                    _lastIdleNotifyOperation.Status == DispatcherOperationStatus.Aborted)
                {
                    _lastIdleNotifyOperation = UIDispatcher.BeginInvoke(
                        new Action(() => NotifyRenderingStateChanging(
                            new RenderingStateChangingEventArgs(RenderingStateChangingEventArgs.RenderingState.Idle, null, TimeSpan.MinValue))), 
                        System.Windows.Threading.DispatcherPriority.Send);
                }
            }
        }

        private static DispatcherOperation _lastIdleNotifyOperation;
        private static readonly object _lastIdleNotifyOperationLock = new object();
        /// <summary>
        /// One frame: setup runs on the UI thread and drawing on the calling thread.
        /// updateImageBuffer false means offscreen, which skips camera setup. If setup returns
        /// false because the engine is not Initialized or has no scene, nothing is drawn.
        /// </summary>
        public void RenderCore(IRenderEngineLock lockToken, bool updateImageBuffer)
        {
            lockToken.AssertLockIsTaken("RenderCore");

            if (! UiInvokeDuringExclusiveAccess(lockToken, () => RenderCoreInit(lockToken, !updateImageBuffer)))
            {
                return;
            }

            RenderCoreExecute(lockToken, updateImageBuffer);
        }

        /// <summary>
        /// Returns false and touches nothing when the engine is not Initialized or has no scene;
        /// otherwise it prepares the scene's rendering controller for the frame.
        /// </summary>
        private bool RenderCoreInit(IRenderEngineLock lockToken, bool HACKoffscreen)
        {
            if (State != InitializationState.Initialized)
            {
                return false;
            }

            if (m_Scene == null)
            {
                return false;
            }

            if (!HACKoffscreen)
            {
                OnSetupCamera(lockToken, m_Device.Camera);
            }

            m_Scene.Rendering.Initialize();
            return true;
        }

        // must be invoked with UI exclusive access
        private void RenderCoreExecute(IRenderEngineLock engineLockToken, bool updateImageBuffer)
        {
            // Repeats the RenderCoreInit checks, since this runs only after that UI-thread call
            // has returned.
            if (State != InitializationState.Initialized)
            {
                return;
            }

            if (m_Scene == null)
            {
                return;
            }

            // Static lock: across the whole process, at most one engine instance is between
            // BeginRendering and FinishRendering at a time.
            lock (_directXDeviceLock)
            {
                _stopWatch.Restart();

                // A false return skips the frame entirely, with no FinishRendering and no
                // PostFinishRendering, and LastFrametime keeps its old value.
                if (!BeginRendering(engineLockToken, !updateImageBuffer))
                {
                    return;
                }

                // Time spent in BeginRendering alone, shown in parentheses in the overlay.
                double beginRenderingMilliSeconds = _stopWatch.Elapsed.TotalMilliseconds;

                m_Scene.Rendering.Render();

                // Stopped before the overlay is drawn, so drawing the text is not counted in
                // LastFrametime.
                _stopWatch.Stop();

                LastFrametime = _stopWatch.Elapsed;

                if (DisplayFrametime)
                {
                    TimeSpan d = _stopWatch.Elapsed;

                    double computationTimeMilliSeconds = d.TotalMilliseconds;

                    double y = m_Device.FramebufferDimension.Y - 15.0;

                    // Rate implied by this frame's time: for example, 20 ms with 3 ms spent in
                    // BeginRendering gives 1000 / 20 = 50, and the overlay shows "20.0 ms (3.0)
                    // 50.0 fps".
                    double frameTimeMs = 1000.0 / computationTimeMilliSeconds;
                    RenderText(
                        computationTimeMilliSeconds.ToString(@"###0.0 ms ") +
                        beginRenderingMilliSeconds.ToString(@"(###0.0)   ") +
                        frameTimeMs.ToString(@"###0.0 fps"), new Point(10, y));
                }

                m_Scene.Rendering.Finish();

                FinishRendering(engineLockToken);
            }

            // Runs outside the static device lock, so other engines can start rendering while this
            // one finishes.
            PostFinishRendering(engineLockToken, updateImageBuffer);
        }

        /// <summary>
        /// Draws the line set with an identity model-to-world transform.
        /// </summary>
        public void RenderLineSet(LineSetCLI lineset, Pen pen)
        {
            RenderLineSet(lineset, pen, Matrix3D.Identity);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Guarded by _disposed, so repeated calls only log.
        /// </summary>
        public void Dispose()
        {
            Logger.DebugFormat("Instance {0}: Dispose() called", InstanceNo);
            if (!_disposed)
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// With disposeManaged true, this disposes the scene's rendering controller and clears the
        /// device reference, but only the reference; Deinitialize runs in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged)
        {
            Logger.DebugFormat("Instance {0}: Dispose({1}) called.", InstanceNo, disposeManaged);
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposeManaged)
            {
                Scene scene = m_Scene;

                if (null != scene)
                {
                    RenderingController rc = scene.Rendering;

                    if (rc != null)
                    {
                        rc.Dispose();
                    }
                }

                m_Device = null;
            }

            // Runs after m_Device is cleared, so OnDeinitialize sees a null device when
            // disposeManaged is true.
            Deinitialize();
        }

        #endregion

        #endregion
        
        /// <summary>
        /// Token used by both paths of GetExclusiveAccess: it holds _engineLock through Monitor
        /// and, on Dispose, pulses _coordinationLock to wake a UI thread waiting for the lock.
        /// </summary>
        private sealed class MonitorLockToken : IRenderEngineLock
        {
            private readonly object _lockObject;
            private readonly object _pulseLockObject;
            private bool _lockTaken;
            private bool _disposed;

            public bool LockTaken
            {
                get { return _lockTaken; }
            }

            public MonitorLockToken(object lockObject, object pulseLockObject)
            {
                if (lockObject == null)
                {
                    throw new NullReferenceException();
                }
                _lockObject = lockObject;
                if (pulseLockObject == null)
                {
                    throw new NullReferenceException();
                }
                _pulseLockObject = pulseLockObject;
            }

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                // Releases only what it took; a SynchronizationLockException, thrown when the
                // disposing thread does not own the monitor, is logged instead of propagated.
                if (_lockTaken)
                {
                    try
                    {
                        Monitor.Exit(_lockObject);
                    }
                    catch (SynchronizationLockException ex)
                    {
                        Logger.Warn("Exception during lock release: ", ex);
                    }
                }

                // Pulsed even if the lock was never taken; the UI thread rechecks on every
                // wake-up, so an extra pulse costs one retry.
                lock (_pulseLockObject)
                {
                    Monitor.Pulse(_pulseLockObject);
                }

                GC.SuppressFinalize(this);

                // Set last, so a second Dispose neither exits the monitor again nor pulses.
                _disposed = true;
            }

            /// <summary>
            /// <see cref="IRenderEngineLock"/>
            /// </summary>
            public IRenderEngineLock Enter()
            {
                // A token owns the lock at most once, since Dispose exits it only once.
                if (_lockTaken)
                {
                    throw new InvalidOperationException("Lock is already taken.");
                }
                // The ref overload sets _lockTaken only when the monitor was actually acquired, so
                // Dispose knows whether to exit.
                Monitor.Enter(_lockObject, ref _lockTaken);
                return this;
            }

            /// <summary>
            /// <see cref="IRenderEngineLock"/>
            /// </summary>
            public IRenderEngineLock TryEnter()
            {
                if (_lockTaken)
                {
                    throw new InvalidOperationException("Lock is already taken.");
                }
                // Returns at once; callers must check LockTaken, and after a failure may call
                // TryEnter again on the same token.
                Monitor.TryEnter(_lockObject, ref _lockTaken);
                return this;
            }
        }

        /// <summary>
        /// For a job given to the UI thread.
        /// </summary>
        private sealed class Job
        {
            private readonly Func<object> del;

            public object Result { get; private set; }

            public ExceptionDispatchInfo Error { get; private set; }

            public Job(Func<object> del)
            {
                this.del = del;
            }

            /// <summary>
            /// Never throws: any exception is captured with ExceptionDispatchInfo into Error for
            /// the posting thread to rethrow, and Result stays null.
            /// </summary>
            public void Execute()
            {
                try
                {
                    Result = del();
                }
                catch (Exception ex)
                {
                    Error = ExceptionDispatchInfo.Capture(ex);
                }
            }
        }

        /// <summary>
        /// Returned to a nested UI-thread request while the engine is already held for it;
        /// LockTaken reports true and Dispose releases nothing, so the outer holder keeps the lock.
        /// </summary>
        private sealed class ReentrancyLockToken : IRenderEngineLock
        {
            public bool LockTaken
            {
                get { return true; }
            }

            public void Dispose()
            {
            }
        }
    }
}
