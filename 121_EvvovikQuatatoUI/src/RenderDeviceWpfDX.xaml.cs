/*
 * Hosts a render engine inside a WPF control, draws it into a D3D image shown by an Image, and
 * converts points between canvas pixels, framebuffer pixels and world coordinates. The constructor
 * creates the engine and clamps the render size. InitializeEngine then subscribes to
 * CompositionTarget.Rendering and the dispatcher shutdown events and starts a 250 ms size timer.
 * Size changes and Render() only raise two flags, _updateFramebufferSizeRequired and
 * _updateD3DRenderingRequired, which the per-frame handler reads and clears under _renderLock.
 * RenderToBitmapSource holds exclusive engine access while it swaps in temporary zoom, panning,
 * sizes and camera, renders, and restores them. Shutdown runs once, either when called directly or
 * from the dispatcher's ShutdownFinished.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization;
using VelnoLin.Tools.Visualization;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using log4net;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Infrastructure.Core.Weak;
using Evvovik.Quatato.Visualization.DX;
using Media = System.Windows.Media;

namespace Evvovik.Quatato.UI 
{
        /// <summary>
        /// Interaction logic for RenderDeviceWpfDX.xaml
        /// </summary>
        public partial class RenderDeviceWpfDX : InteractionControlWpf, System.ComponentModel.INotifyPropertyChanged, IRenderDevice
        {
            #region Static Members

            /// <summary>
            /// The static Logger instance.
            /// </summary>
            private static readonly ILog Logger = LogManager.GetLogger(typeof(RenderDeviceWpfDX));

            /// <summary>
            /// Holds the layout size of the Image. ParentImageSizeChanged sets it, and
            /// CurrentDimensions uses it as the canvas size.
            /// </summary>
            public static readonly DependencyProperty CurrentCanvasDimensionProperty =
                DependencyProperty.Register("CurrentCanvasDimension", typeof(Size), typeof(RenderDeviceWpfDX));

            /// <summary>
            /// Registered without metadata, so it reads null until something outside this class
            /// sets it. RenderToBitmapSource restores the engine camera from this value after a
            /// temporary render.
            /// </summary>
            public static readonly DependencyProperty CameraProperty =
                DependencyProperty.Register("Camera", typeof(CompiledCamera), typeof(RenderDeviceWpfDX));

            /// <summary>
            /// Shared by every instance and incremented with Interlocked in the constructor. The
            /// number it yields is used only to tag log messages and exception text.
            /// </summary>
            private static int _instanceCount;

            /// <summary>
            /// Stays 0 in the designer, because the constructor returns before assigning it.
            /// </summary>
            private readonly int _instanceNo;

            #endregion

            #region Members

            /// <summary>
            /// Locking object for changes in the rendering dimensions.
            /// </summary>
            private readonly object _renderDimensionLock;

            /// <summary>
            /// Serializes the per-frame handler with Shutdown. _isShutdown is read and written
            /// under this lock, so a frame cannot start while the engine is being torn down.
            /// </summary>
            private readonly object _renderLock;

            /// <summary>
            /// Guards only _logicalTime and is separate from _renderLock, so reading LogicalTime
            /// never waits for a frame in progress.
            /// </summary>
            private readonly object _logicalTimeLock;

            /// <summary>
            /// Each handler wrapper is kept in a field so that later unsubscription refers to the
            /// same wrapper that was subscribed.
            /// </summary>
            private readonly WeakEventHandler _shutDownStartedEventHandler;

            private readonly WeakEventHandler _shutDownFinishedEventHandler;

            /// <summary>
            /// Removed either in DeinitializeEngine or by the handler itself once it sees the
            /// device is shut down.
            /// </summary>
            private readonly WeakEventHandler _compositionTargetOnRenderingHandler;

            private readonly WeakEventHandler _timerTickHandler;

            /// <summary>
            /// Ticks every 250 ms at Render priority. Each tick only raises
            /// _updateFramebufferSizeRequired, and the actual resize happens in the next frame
            /// handler.
            /// </summary>
            private readonly System.Windows.Threading.DispatcherTimer _sizeTimer;

            /// <summary>
            /// Set once under _renderLock in Shutdown. After that, CheckShutdown throws and the
            /// frame handler unsubscribes itself.
            /// </summary>
            private bool _isShutdown;

            /// <summary>
            /// Dirty flag for drawing. Render(), MeasureOverride, UpdateFramebufferSize and
            /// InitializeEngine set it, and the frame handler clears it only after Engine.Render
            /// has run.
            /// </summary>
            private bool _updateD3DRenderingRequired;

            /// <summary>
            /// Set by the size timer, MeasureOverride and the CurrentRenderSizeLimit setter. It is
            /// consumed at most once per distinct rendering time.
            /// </summary>
            private bool _updateFramebufferSizeRequired;

            /// <summary>
            /// Upper bound for the on-screen framebuffer. When assigned, it is never larger than
            /// SceneExtensions.MaximumRenderSize.
            /// </summary>
            private Size _currentRenderSizeLimit;

            /// <summary>
            /// Canvas size, in WPF units, that the last frame or bitmap render used. It starts as
            /// Size.Empty.
            /// </summary>
            private Size _rendertimeCanvasDimension;

            /// <summary>
            /// Starts at 0x0, which makes the frame handler skip drawing until
            /// UpdateFramebufferSize stores a positive size.
            /// </summary>
            private Dimension _framebufferDimension;

            /// <summary>
            /// RenderingTime of the last processed frame. Rendering can fire more than once with
            /// the same time, and those repeats are ignored.
            /// </summary>
            private TimeSpan _lastRenderCheck;

            /// <summary>
            /// The last RenderingTime seen, returned by Render().
            /// </summary>
            private TimeSpan _logicalTime;

            /// <summary>
            /// Timestamp that MeasureOverride uses to throttle size refreshes to one per 250 ms.
            /// </summary>
            private DateTime _time;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="RenderDeviceWpfDX"/> class.
            /// </summary>
            public RenderDeviceWpfDX()
            {
                // The locks and the clock are created before the design-mode return, so the
                // locking property getters still work in the designer.
                this._renderDimensionLock = new object();
                this._renderLock = new object();
                this._logicalTimeLock = new object();
                this._time = DateTime.Now;

                this.InitializeComponent();
                // In the designer no engine, timer or event subscription is created, and Engine
                // stays null.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                _instanceNo = Interlocked.Increment(ref _instanceCount);
                Logger.DebugFormat(CultureInfo.InvariantCulture, "Ctor RenderDeviceWpfDX instance {0}", _instanceNo);
                _shutDownStartedEventHandler = new WeakEventHandler(ShutdownStarted);
                _shutDownFinishedEventHandler = new WeakEventHandler(ShutdownFinished);
                _compositionTargetOnRenderingHandler = new WeakEventHandler(CompositionTargetRendering);
                _timerTickHandler = new WeakEventHandler(SizeTimerTick);
                // Feeds CurrentCanvasDimension. Shutdown detaches it.
                this.Image.SizeChanged += this.ParentImageSizeChanged;

                this._sizeTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
                this._sizeTimer.Tick += this._timerTickHandler;
                this._sizeTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);

                // The engine draws into the D3D image declared in XAML, the same object that
                // ImageSource returns.
                this.Engine = new RenderEngineWpfDX(this, this._d3dImage);

                // The maximum texture size is passed to the static SceneExtensions limit, so it
                // affects every instance that reads MaximumRenderSize.
                var renderSizeLimit = new Size(this.Engine.GetMaxSupportedTextureWidth(),
                                               this.Engine.GetMaxSupportedTextureHeight());
                if (renderSizeLimit != Size.Empty)
                {
                    SceneExtensions.AdaptMaximumRenderSize(new Size(renderSizeLimit.Width, renderSizeLimit.Height));
                }

                // _currentRenderSizeLimit is still the default 0x0 here, so unless the maximum is
                // also 0x0 the setter stores the clamped maximum and requests a framebuffer
                // update.
                this.CurrentRenderSizeLimit = SceneExtensions.MaximumRenderSize;

                // Reset just before InitializeEngine, so the first frame waits for
                // UpdateFramebufferSize to compute a real size.
                this._framebufferDimension = new Dimension(0, 0);
                this._rendertimeCanvasDimension = Size.Empty;
                this.InitializeEngine();

                Logger.DebugFormat(CultureInfo.InvariantCulture, "Ctor RenderDeviceWpfDX instance {0} completed.", this._instanceNo);
            }

            /// <summary>
            /// Releases nothing; all cleanup happens in Shutdown.
            /// </summary>
            ~RenderDeviceWpfDX()
            {
            }
            #endregion

            #region Properties

            /// <summary>
            /// Gets the image that displays the render.
            /// </summary>
            public Image Image
            {
                get
                {
                    return this._parentImage;
                }
            }

            /// <summary>
            /// The D3D image the engine renders into, exposed for binding.
            /// </summary>
            public ImageSource ImageSource
            {
                get
                {
                    return this._d3dImage;
                }
            }


            /// <summary>
            /// Gets or sets the size limit of the rendering. Affects the resolution of the screenshots.
            /// </summary>
            public Size CurrentRenderSizeLimit
            {
                get { return this._currentRenderSizeLimit; }
                // Each axis is clamped separately: with a maximum of 4096x4096, a request of
                // 5000x3000 stores 4096x3000. The early return compares the request with the
                // stored, already clamped value, so repeating an oversized request raises the flag
                // and the notification again.
                set
                {
                    if (this._currentRenderSizeLimit == value)
                    {
                        return;
                    }

                    this._currentRenderSizeLimit = new Size(Math.Min(SceneExtensions.MaximumRenderSize.Width, value.Width),
                                                            Math.Min(SceneExtensions.MaximumRenderSize.Height, value.Height));

                    this._updateFramebufferSizeRequired = true;
                    this.NotifyPropertyChanged("CurrentRenderSizeLimit");
                }
            }
            /// <summary>
            /// Gets the logical time.
            /// </summary>
            /// <value>
            /// The logical time.
            /// </value>
            public TimeSpan LogicalTime
            {
                // The frame handler writes this on every Rendering event, before it takes
                // _renderLock.
                get
                {
                    lock (this._logicalTimeLock)
                    {
                        return this._logicalTime;
                    }
                }

                private set
                {
                    lock (this._logicalTimeLock)
                    {
                        this._logicalTime = value;
                    }
                }
            }

            public Size CurrentCanvasDimension
            {
                get
                {
                    return (Size)GetValue(CurrentCanvasDimensionProperty);
                }

                // Also notifies CurrentDimensions, because that property is built from this value.
                private set
                {
                    this.SetValue(CurrentCanvasDimensionProperty, value);
                    this.NotifyPropertyChanged("CurrentCanvasDimension");
                    this.NotifyPropertyChanged("CurrentDimensions");
                }
            }

            /// <summary>
            /// Read-only here; this class never sets the value.
            /// </summary>
            public CompiledCamera Camera
            {
                get
                {
                    return (CompiledCamera)GetValue(CameraProperty);
                }
            }

            /// <summary>
            /// The getter locks, but the setter does not. Its callers in the frame handler and in
            /// RenderToBitmapSource already hold _renderDimensionLock.
            /// </summary>
            public Size RendertimeCanvasDimension
            {
                get
                {
                    lock (this._renderDimensionLock)
                    {
                        return this._rendertimeCanvasDimension;
                    }
                }

                private set
                {
                    // Skips notifications when the size is unchanged.
                    if (this._rendertimeCanvasDimension.Equals(value))
                    {
                        return;
                    }

                    this._rendertimeCanvasDimension = value;
                    this.NotifyPropertyChanged("RendertimeCanvasDimension");
                    this.NotifyPropertyChanged("RendertimeDimensions");
                }
            }

            /// <summary>
            /// Set only by the frame handler, from the scene radius, zoom and container size.
            /// RenderToBitmapSource leaves it untouched.
            /// </summary>
            protected Double RendertimeCanvasResolution
            {
                get;
                private set;
            }

            /// <summary>
            /// Zoom of the last frame, or of the bitmap render while one is in progress.
            /// </summary>
            protected Double RendertimeSceneZoom
            {
                get;
                private set;
            }

            protected Vector RendertimeScenePanning
            {
                get;
                private set;
            }

            /// <summary>
            /// Shut down movement manager, release resources and detach events.
            /// </summary>
            public void Shutdown()
            {
                // The flag is set first so that a concurrent frame returns early. OnShutdown then
                // runs while the engine still exists, and DeinitializeEngine removes the rendering
                // hook and the dispatcher subscriptions. Finally the timer and the size handler
                // are detached and the engine is disposed and set to null. A second call returns
                // at once.
                lock (this._renderLock)
                {
                    if (this._isShutdown)
                    {
                        return;
                    }

                    Logger.DebugFormat("Shutting down render device: {0}", this._instanceNo);
                    this._isShutdown = true;
                    this.OnShutdown();
                    this.DeinitializeEngine();
                    this._sizeTimer.Stop();
                    this._sizeTimer.Tick -= this._timerTickHandler;

                    this.Image.SizeChanged -= this.ParentImageSizeChanged;

                    if (this.Engine != null)
                    {
                        Logger.DebugFormat("Calling Engine dispose for device: {0}", this._instanceNo);
                        this.Engine.Dispose();
                        this.Engine = null;
                    }
                }
            }

            /// <summary>
            /// Override hook. It runs inside _renderLock before the engine is deinitialized.
            /// </summary>
            protected virtual void OnShutdown()
            {
            }
            #endregion

            #region Methods

            /// <summary>
            /// Render the scene to a BitmapSource.
            /// </summary>
            /// <param name="width">The width of the requested bitmap in pixels.</param>
            /// <param name="height">The height of the requested bitmap in pixels.</param>
            /// <param name="zoom"></param>
            /// <param name="panning"></param>
            /// <param name="camera"></param>
            /// <param name="screenOffset"></param>
            /// <returns>The rendered BitmapSource.</returns>
            public BitmapSource RenderToBitmapSource(
                int width,
                int height,
                double zoom,
                Vector panning,
                CompiledCamera camera,
                Vector screenOffset)
            {
                // Same render without a post-render callback.
                return this.RenderToBitmapSource(width, height, zoom, panning, camera, screenOffset, null);
            }

            public BitmapSource RenderToBitmapSource(
                int width,
                int height,
                double zoom,
                Vector panning,
                CompiledCamera camera,
                Vector screenOffset,
                Action<BitmapSource> postRenderAction)
            {
                Logger.Debug("RenderToBitmapSource called()");
                this.CheckShutdown();

                // Clamped against the global MaximumRenderSize, not CurrentRenderSizeLimit, with
                // the aspect ratio kept: 8000x4000 with a 4096x4096 limit becomes 4096x2048.
                Dimension dim = LimitSize(new Size(width, height), SceneExtensions.MaximumRenderSize);

                if (dim.X <= 0
                    || dim.Y <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width and Height must be > 0 : (width " +
                                                              width.ToString() + ", height " +
                                                              height.ToString() + ")");
                }

                BitmapSource resultingBitmap;

                // Exclusive access lasts for the whole swap, render and restore sequence, and is
                // released when the using block ends.
                using (var singleRender = this.Engine.GetExclusiveAccess())
                {
                    // The current render-time state is saved so it can be put back after the
                    // offscreen render.
                    RenderDeviceDimensions oldRendertimeDims;
                    double oldZoomFactor;
                    Vector oldScenePanning;

                    lock (this._renderDimensionLock)
                    {
                        oldRendertimeDims = this.RendertimeDimensions;

                        oldZoomFactor = this.Engine.Scene.ZoomFactor;
                        oldScenePanning = this.Engine.Scene.Panning;

                        // render next offscreen image to backbuffer
                        this.Engine.Scene.ZoomFactor = zoom;
                        this.Engine.Scene.Panning = panning;
                        this.RendertimeSceneZoom = zoom;
                        this.RendertimeScenePanning = panning;

                        // The framebuffer gets the clamped pixel size while the canvas keeps the
                        // requested size. For 8000x4000, the canvas-to-framebuffer factor during
                        // this render is therefore 0.512.
                        this.FramebufferDimension = new Dimension(dim.X, dim.Y);
                        this.RendertimeCanvasDimension = new Size(width, height);

                        this.Engine.OnSetupCamera(singleRender, camera);
                    }

                    // bring scene projection into sync
                    this.Engine.Scene.ForceSynchronousProjectionImageGeneration();

                    // update camera
                    this.InvalidateProperty(CameraProperty);

                    // Renders the temporary setup into a bitmap, shifted by screenOffset.
                    resultingBitmap = this.Engine.RenderToBitmapSource(singleRender, screenOffset);

                    // The callback runs while the temporary dimensions and exclusive access are
                    // still in place, so RendertimeDimensions describes the bitmap.
                    if (postRenderAction != null)
                    {
                        postRenderAction(resultingBitmap);
                    }

                    // Restores the saved values. RendertimeCanvasResolution is not in this list
                    // because it was never changed.
                    lock (this._renderDimensionLock)
                    {
                        this.RendertimeScenePanning = oldRendertimeDims.Panning;
                        this.RendertimeSceneZoom = oldRendertimeDims.ZoomFactor;
     
                        this.FramebufferDimension = oldRendertimeDims.FramebufferDimension;
                        this.RendertimeCanvasDimension = oldRendertimeDims.CanvasDimension; 

                        // restore standard camera and dimensions
                        this.Engine.Scene.ZoomFactor = oldZoomFactor;
                        this.Engine.Scene.Panning = oldScenePanning;

                        // The camera is restored from the Camera property rather than from a saved
                        // copy.
                        this.Engine.OnSetupCamera(singleRender, this.Camera);
                    }

                    // bring scene projection into sync
                    this.Engine.Scene.ForceSynchronousProjectionImageGeneration();
                    // Re-renders the scene with the restored settings before exclusive access is
                    // released.
                    this.Engine.Scene.RenderScene();
                }

                Logger.Debug("RenderToBitmapSource completed()");

                return resultingBitmap;
            }

            /// <summary>
            /// Only logs the change, then defers to the base class.
            /// </summary>
            protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
            {
                Logger.Debug(string.Format("RenderDeviceWpfDX[{0}].OnRenderSizeChanged:{1}->{2}", this.Name,
                                       sizeInfo.PreviousSize, sizeInfo.NewSize));
                base.OnRenderSizeChanged(sizeInfo);
            }

            private void CompositionTargetRendering(object sender, EventArgs e)
            {
                // The Rendering event delivers RenderingEventArgs, which carry the frame time.
                var renderingEventArgs = (RenderingEventArgs)e;
                // Updated before any checks, so LogicalTime advances even on frames that draw
                // nothing.
                this.LogicalTime = renderingEventArgs.RenderingTime;
        
                lock (this._renderLock)
                {
                    if (this._isShutdown)
                    {
                        Logger.DebugFormat("Trying to render on shut down render device: {0}",
                                           this._instanceNo);
                        // If the event still fires after shutdown, the handler removes itself.
                        CompositionTarget.Rendering -= this._compositionTargetOnRenderingHandler;
                        return;
                    }

                    // Rendering can fire several times for one frame time; only the first call
                    // does any work.
                    if (_lastRenderCheck == renderingEventArgs.RenderingTime)
                    {
                        return;
                    }

                    // The resize runs before the render checks, because UpdateFramebufferSize may
                    // itself request a render.
                    if (this._updateFramebufferSizeRequired)
                    {
                        this.UpdateFramebufferSize();
                        this._updateFramebufferSizeRequired = false;
                    }

                    this._lastRenderCheck = renderingEventArgs.RenderingTime;

                    // When a check below fails, the render flag stays set, so drawing happens on a
                    // later frame once the control is visible and has a positive framebuffer.
                    if (!this._updateD3DRenderingRequired)
                    {
                        return;
                    }

                    if (!this.IsVisible)
                    {
                        return;
                    }

                    if (this.FramebufferDimension.X <= 0)
                    {
                        return;
                    }

                    if (this.FramebufferDimension.Y <= 0)
                    {
                        return;
                    }

                    // Takes a snapshot of the values this frame uses. The canvas size comes from
                    // the container's RenderSize, not from the Image.
                    lock (this._renderDimensionLock)
                    {
                        this.RendertimeSceneZoom = this.Engine.Scene.ZoomFactor;
                        this.RendertimeScenePanning = this.Engine.Scene.Panning;
                        this.RendertimeCanvasDimension = this.m_imageContainer.RenderSize;
                        this.RendertimeCanvasResolution =Evvovik.Quatato.Visualization.Scene.CalculateResolution(
                            this.Engine.Scene.SceneExtent.Radius,
                            this.Engine.Scene.ZoomFactor,
                            this.m_imageContainer.RenderSize.Width,
                            this.m_imageContainer.RenderSize.Height);

                    }

                    // If Engine.Render throws, the flag is not cleared.
                    this.Engine.Render();
                    this._updateD3DRenderingRequired = false;
                }
            }

            /// <summary>
            /// Acts only on an initialized engine. Event hooks are removed before Deinitialize, and
            /// a failure there is shown in a message box and swallowed.
            /// </summary>
            private void DeinitializeEngine()
            {
                Logger.DebugFormat("DeinitializeEngine() for render device: {0}", this._instanceNo);

                if (this.Engine == null
                    || this.Engine.State != RenderEngine.InitializationState.Initialized)
                {
                    return;
                }

                Logger.DebugFormat("Removing rendering hook for render device: {0}", this._instanceNo);
                CompositionTarget.Rendering -= this._compositionTargetOnRenderingHandler;

                this.Dispatcher.ShutdownStarted -= this._shutDownStartedEventHandler;
                this.Dispatcher.ShutdownFinished -= this._shutDownFinishedEventHandler;

                try
                {
                    this.Engine.Deinitialize();
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Deinitialization of render engine failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            /// <summary>
            /// Throws if the device is already shut down and reinitializes an engine that is
            /// already initialized. On success the rendering hook, size timer and dispatcher
            /// shutdown handlers are attached; on failure a message box is shown and none of them
            /// are attached.
            /// </summary>
            private void InitializeEngine()
            {
                Logger.DebugFormat("InitializeEngine() for render device: {0}", this._instanceNo);

                this.CheckShutdown();

                if (this.Engine.State == RenderEngine.InitializationState.Initialized)
                {
                    this.DeinitializeEngine();
                }

                // Any state other than Uninitialized after deinitialization, such as a failed
                // teardown, stops initialization rather than initializing over it.
                if (this.Engine.State != RenderEngine.InitializationState.Uninitialized)
                {
                    return;
                }

                // Set before Initialize so that the first frame after a successful initialization
                // draws.
                this._updateD3DRenderingRequired = true;

                try
                {
                    this.Engine.Initialize();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Initialization of render engine failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                Logger.DebugFormat("Adding render hook for render device: {0}", this._instanceNo);
                CompositionTarget.Rendering += this._compositionTargetOnRenderingHandler;
                this._sizeTimer.Start();

                this.Dispatcher.ShutdownStarted += this._shutDownStartedEventHandler;
                this.Dispatcher.ShutdownFinished += this._shutDownFinishedEventHandler;
            }

            /// <summary>
            /// Engine is read once into a local, so the null check and the call use the same
            /// reference.
            /// </summary>
            private void ShutdownStarted(object sender, EventArgs e)
            {
                Logger.DebugFormat(
                    "ShutdownStarted: Final shutdown handling started for render device: {0}",
                    this._instanceNo);

                RenderEngine localRender = this.Engine;
                if (localRender != null)
                {
                    localRender.PrepareForApplicationShutdown();
                }

                Logger.DebugFormat(
                    "ShutdownStarted: Render loop shut down by render device: {0}",
                    this._instanceNo);
            }

            /// <summary>
            /// Delegates to Shutdown, which does nothing if it already ran.
            /// </summary>
            private void ShutdownFinished(object sender, EventArgs e)
            {
                Logger.DebugFormat(
                    "ShutdownFinished: Final shutdown for render device: {0}",
                    this._instanceNo);

                this.Shutdown();
            }

            /// <summary>
            /// Only marks the size as stale; the frame handler does the work under _renderLock.
            /// </summary>
            private void SizeTimerTick(object sender, EventArgs e)
            {
                this._updateFramebufferSizeRequired = true;
            }

            /// <summary>
            /// Stores the Image's new layout size in the dependency property, which also raises
            /// CurrentDimensions.
            /// </summary>
            private void ParentImageSizeChanged(object sender, SizeChangedEventArgs e)
            {
                Logger.DebugFormat(
                    "ParentImageSizeChanged: New Size {0}, setting CurrentCanvasDimension",
                    e.NewSize);
                this.CurrentCanvasDimension = e.NewSize;
            }
            /// <summary>
            /// Converts WPF units to device pixels, but only when TransformToDevice is a uniform
            /// scale without rotation or shear; otherwise, or without a PresentationSource, the
            /// factor is 1. For example, 800x600 at a scale of 1.5 gives 1200x900.
            /// </summary>
            private static Size AdaptToScaling(Size size, object scalingSource)
            {
                var source = PresentationSource.FromVisual(scalingSource as Visual);
                double scaling = 1;
                if (source != null)
                {
                    var matrix = source.CompositionTarget.TransformToDevice;
                    if (matrix.M11 == matrix.M22 && matrix.M12 == 0 && matrix.M21 == 0)
                    {
                        scaling = matrix.M11;
                    }
                }

                return new Size(size.Width * scaling, size.Height * scaling);
            }

            /// <summary>
            /// Fractions are truncated: 640.7x480.2 becomes 640x480. When either axis exceeds the
            /// limit, the size is fitted to the limit's width or height with the aspect ratio kept,
            /// and the other axis is at least 1. For example, 1000x2000 against 800x800 has a ratio
            /// of 0.5, which is below 1, so the result is 400x800.
            /// </summary>
            internal Dimension LimitSize(Size desiredSize, Size limitSize)
            {
                int dimensionsX;
                int dimensionsY;

                dimensionsX = (int)desiredSize.Width;
                dimensionsY = (int)desiredSize.Height;

                if ((desiredSize.Width > limitSize.Width)
                    || (desiredSize.Height > limitSize.Height))
                {
                    double desiredRatio = desiredSize.Width / desiredSize.Height;
                    double limitRatio = limitSize.Width / limitSize.Height;

                    if (desiredRatio >= limitRatio)
                    {
                        dimensionsX = (int)limitSize.Width;
                        dimensionsY = (int)(limitSize.Width / desiredRatio);
                        dimensionsY = Math.Max(1, dimensionsY);
                    }
                    else
                    {
                        dimensionsX = (int)(limitSize.Height * desiredRatio);
                        dimensionsY = (int)limitSize.Height;
                        dimensionsX = Math.Max(1, dimensionsX);
                    }
                }

                return new Dimension(dimensionsX, dimensionsY);
            }

            /// <summary>
            /// Guard used by the public entry points once Shutdown has run.
            /// </summary>
            private void CheckShutdown()
            {
                if (this._isShutdown)
                {
                    Logger.ErrorFormat("Method called with shutdown render device instance: {0}", this._instanceNo);
                    throw new InvalidOperationException("Method called with shutdown render device instance " + this._instanceNo.ToString());
                }
            }

            #endregion

            #region Private Properties

            /// <summary>
            /// Null in the designer and after Shutdown.
            /// </summary>
            public RenderEngine Engine
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the framebuffer dimensions.
            /// </summary>
            /// <value>
            /// The framebuffer dimensions.
            /// </value>
            public Dimension FramebufferDimension
            {
                // The setter does not lock. Its callers, RenderToBitmapSource and
                // UpdateFramebufferSize, hold _renderDimensionLock, and it notifies both dimension
                // snapshots.
                get
                {
                    lock (this._renderDimensionLock)
                    {
                        return this._framebufferDimension;
                    }
                }

                private set
                {
                    if (this._framebufferDimension.Equals(value))
                    {
                        return;
                    }

                    this._framebufferDimension = value;

                    this.NotifyPropertyChanged("FramebufferDimension");
                    this.NotifyPropertyChanged("CurrentDimensions");
                    this.NotifyPropertyChanged("RendertimeDimensions");
                }
            }

            /// <summary>
            /// Mixes render-time zoom and panning with the current layout canvas size, and
            /// recomputes the resolution from them. Monitor locks are reentrant, so the nested lock
            /// inside FramebufferDimension does not block.
            /// </summary>
            public RenderDeviceDimensions CurrentDimensions
            {
                get
                {
                    lock (this._renderDimensionLock)
                    {
                        var result = new RenderDeviceDimensions();
                        result.Panning = this.RendertimeScenePanning;
                        result.FramebufferDimension = this.FramebufferDimension;
                        result.ZoomFactor = this.RendertimeSceneZoom;
                        result.CanvasDimension = this.CurrentCanvasDimension;

                        SceneExtent getExtentY = this.Engine.Scene.SceneExtent;

                        result.CanvasResolution = Evvovik.Quatato.Visualization.Scene.CalculateResolution(
                            getExtentY.Radius,
                            this.RendertimeSceneZoom,
                            this.CurrentCanvasDimension.Width,
                            this.CurrentCanvasDimension.Height);

                        return result;
                    }
                }
            }

            /// <summary>
            /// Last times given to <see cref="RenderToBitmapSource"/>.
            /// Locked access.
            /// </summary>
            public RenderDeviceDimensions RendertimeDimensions
            {
                // Unlike CurrentDimensions, every value comes from the last frame, or from the
                // temporary bitmap setup while RenderToBitmapSource runs.
                get
                {
                    lock (this._renderDimensionLock)
                    {
                        var result = new RenderDeviceDimensions();
                        result.Panning = this.RendertimeScenePanning;
                        result.FramebufferDimension = this.FramebufferDimension;
                        result.ZoomFactor = this.RendertimeSceneZoom;
                        result.CanvasResolution = this.RendertimeCanvasResolution;
                        result.CanvasDimension = this.RendertimeCanvasDimension;
                        return result;
                    }
                }
            }
            #endregion

            #region IRenderDevice Members

            /// <summary>
            /// Exposes the control's own dispatcher through the interface.
            /// </summary>
            System.Windows.Threading.Dispatcher IRenderDevice.Dispatcher
            {
                get { return this.Dispatcher; }
            }


            /// <summary>
            /// Scales each axis by framebuffer size over canvas size. With an 800x600 canvas and a
            /// 1200x900 framebuffer, (100,50) maps to (150,75). A zero canvas size gives infinite
            /// or NaN factors, because the division is in double.
            /// </summary>
            public Point CanvasPixelToFramebuffer(
                Point canvasPixelCoord,
                RenderDeviceDimensions renderDims)
            {
                double cX = renderDims.FramebufferDimension.X / renderDims.CanvasDimension.Width;
                double cY = renderDims.FramebufferDimension.Y / renderDims.CanvasDimension.Height;

                return new Point(canvasPixelCoord.X * cX, canvasPixelCoord.Y * cY);
            }

            /// <summary>
            /// Uses a depth of 0.5.
            /// </summary>
            public Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions renderDims)
            {
                return this.CanvasPixelToWorld(canvasPixelCoord, renderDims, 0.5);
            }

            /// <summary>
            /// The framebuffer point, with depth as Z, is passed to the engine's perspective
            /// unprojection.
            /// </summary>
            public Point3D CanvasPixelToWorld(
                Point canvasPixelCoord,
                RenderDeviceDimensions renderDims,
                double depth)
            {
                Point framebufferCoord = this.CanvasPixelToFramebuffer(canvasPixelCoord, renderDims);

                return this.Engine.FramebufferToWorld(new Point3D(framebufferCoord.X, framebufferCoord.Y, depth));
            }

            /// <summary>
            /// Same mapping as CanvasPixelToWorld, but through the given orthographic projection.
            /// </summary>
            public Point3D OrthographicCanvasPixelToWorld(
                Point viewportCoord,
                Matrix3D orthoProj,
                RenderDeviceDimensions renderDeviceCurrentDimensions,
                double depth)
            {
                Point framebufferCoord = this.CanvasPixelToFramebuffer(viewportCoord, renderDeviceCurrentDimensions);

                return this.Engine.OrthographicClipSpacePositionToWorld(
                    new Point3D(framebufferCoord.X, framebufferCoord.Y, depth),
                    orthoProj);
            }

            /// <summary>
            /// The inverse of CanvasPixelToFramebuffer: with the sizes from that example, (150,75)
            /// maps back to (100,50).
            /// </summary>
            public Point FramebufferToCanvasPixel(
                Point framebufferCoord,
                RenderDeviceDimensions renderDims)
            {
                double cX = renderDims.CanvasDimension.Width / renderDims.FramebufferDimension.X;
                double cY = renderDims.CanvasDimension.Height / renderDims.FramebufferDimension.Y;

                return new Point(framebufferCoord.X * cX, framebufferCoord.Y * cY);
            }

            /// <summary>
            /// The engine's framebuffer Z is dropped here; the overload with an out parameter
            /// returns it.
            /// </summary>
            public Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions renderDims)
            {
                Point3D framebufferCoord = this.Engine.WorldToFramebuffer(worldCoord);

                return this.FramebufferToCanvasPixel(new Point(framebufferCoord.X, framebufferCoord.Y), renderDims);
            }

            public Point WorldToOrthographicCanvasPixel(
                Point3D worldPos,
                Matrix3D orthoProj,
                RenderDeviceDimensions renderDeviceCurrentDimensions)
            {
                Point3D framebufferCoord = this.Engine.WorldToOrthographicClipSpace(worldPos, orthoProj);

                return this.FramebufferToCanvasPixel(
                    new Point(framebufferCoord.X, framebufferCoord.Y),
                    renderDeviceCurrentDimensions);
            }

            /// <summary>
            /// The framebuffer Z is returned as depth.
            /// </summary>
            public Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions renderDims, out double depth)
            {
                Point3D framebufferCoord = this.Engine.WorldToFramebuffer(worldCoord);

                depth = framebufferCoord.Z;

                return this.FramebufferToCanvasPixel(new Point(framebufferCoord.X, framebufferCoord.Y), renderDims);
            }

            /// <summary>
            /// Transform from the displayed Image to the given visual.
            /// </summary>
            public GeneralTransform TransformCanvasToVisual(Visual visual)
            {
                return this.Image.TransformToVisual(visual);
            }

            /// <summary>
            /// Trigger a single render.  
            /// This call is recommended after directly changing the <see cref="Scene.ZoomFactor"/><see cref="Scene.Panning"/> 
            /// or <see cref="ViewType"/> properties.
            /// </summary>
            /// <returns>Time taken to complete the single render</returns>
            public TimeSpan Render()
            {
                // Nothing is drawn here. The call only marks a render as pending, and the return
                // value is the last frame time seen, read before the flag is set.
                TimeSpan t = this.LogicalTime;

                this._updateD3DRenderingRequired = true;

                return t;
            }

            /// <summary>
            /// Throttled to once per 250 ms. A measure 100 ms after the last refresh changes
            /// nothing, while one 300 ms after it sets both flags and resets _time.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                Size result = base.MeasureOverride(constraint);

                if (this._time.AddMilliseconds(250) < DateTime.Now)
                {
                    this._time = DateTime.Now;
                    this._updateFramebufferSizeRequired = true;
                    this._updateD3DRenderingRequired = true;

                }

                return result;
            }
            /// <summary>
            /// Takes the container size in device pixels, caps it at CurrentRenderSizeLimit and
            /// compares it with the D3D image's pixel size. For example, a 1000x500 container at
            /// scale 1 with an 800x800 limit gives 800x400.
            /// </summary>
            protected void UpdateFramebufferSize()
            {
                Size availCanvasSize = this.m_imageContainer.RenderSize;
                // limit the next render size to MAX_TEXTURE_WIDTH and MAX_TEXTURE_HEIGHT.
                Dimension dim = this.LimitSize(AdaptToScaling(availCanvasSize, this.m_imageContainer), this.CurrentRenderSizeLimit);

                lock (this._renderDimensionLock)
                {
                    if (dim.X <= 0
                        || dim.Y <= 0)
                    {
                        return;
                    }

                    // Skips the update when the D3D image already has this pixel size.
                    if ((dim.Y == this._d3dImage.PixelHeight)
                        && (dim.X == this._d3dImage.PixelWidth))
                    {
                        return;
                    }

                    this.FramebufferDimension = dim;
                    this._updateD3DRenderingRequired = true;

                    Logger.Debug("New FramebufferDimension " + this.FramebufferDimension.ToString());
                }
            }

            #endregion

            #region INotifyPropertyChanged Members
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The delegate is copied to a local so the null check and the invocation use the same
            /// reference; with no subscribers, nothing happens.
            /// </summary>
            protected void NotifyPropertyChanged(string propertyName)
            {
                System.ComponentModel.PropertyChangedEventHandler pce = this.PropertyChanged;

                if (pce == null)
                {
                    return;
                }

                pce(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
}
