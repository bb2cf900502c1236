using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using VelnoLin.Infrastructure.Core.Weak;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <para>Base class for scene, each with its own flow.</para>
    /// </summary>
    public abstract partial class Scene: INotifyPropertyChanged, IDisposable
    {
        private PropertyChangedEventHandler _propertyChanged;
        private RegionOfInterest _regionOfInterest;
        private double _visualElementScaling;

        private readonly WeakEventHandler<RenderingStateChangingEventArgs> _renderingStateHandler;

        /// <summary>
        /// Process-wide registry of every constructed scene, held through weak references so it
        /// never keeps a scene alive. Entries whose target was collected are pruned lazily by
        /// VisibleSceneList; Dispose never removes an entry.
        /// </summary>
        private static readonly List<OwsWeakReference<Scene>> _visibleSceneList= new List<OwsWeakReference<Scene>>();

        private InteractionController _interaction;
        private readonly List<SceneModelBase> _sceneRenderers ; 
        private double _toleranceMargin;
        private bool _disposed;
        private IRenderDevice _renderDevice;
        private SceneExtent _sceneExtent;
        private double _zoomFactor;
        private readonly RenderingController _renderingController;

        /// <summary>
        /// Defaults are unit zoom and scaling and a 5 px tolerance. The constructor never assigns a
        /// render device, so every transform returns NaN until RenderDevice is set.
        /// </summary>
        protected Scene()
        {
            ZoomFactor = 1.0;

            VisualElementScaling = 1.0;

            _interaction = new InteractionController(this);

            ToleranceMargin = 5.0;

            _renderingController = new RenderingController(this);

            // The engine event is static. Subscribing through a weak handler keeps RenderEngine
            // from rooting this scene after all other references are gone.
            _renderingStateHandler = new WeakEventHandler<RenderingStateChangingEventArgs>(OnRenderingStateChanged);

            // Registration happens in the base constructor, so a derived constructor that later
            // throws still leaves a weak entry behind until it is collected.
            _visibleSceneList.Add(new OwsWeakReference<Scene>(this));

            _sceneRenderers = new List<SceneModelBase>();

            // Subscribing last ensures every field the handler touches is assigned before a
            // rendering state change can reach this instance.
            RenderEngine.RenderingStateChanging += (EventHandler<RenderingStateChangingEventArgs>)_renderingStateHandler;
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Lock-free add and remove. The delegate is rebuilt from a snapshot and swapped in only if
        /// no other thread changed the field in between; otherwise the loop retries with the new
        /// value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler newHandler;
                do
                {
                    handler = _propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
                } 
                while (Interlocked.CompareExchange(ref _propertyChanged, newHandler, handler) != handler);
            }
            remove
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler newHandler;
                do
                {
                    handler = _propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
                } 
                while (Interlocked.CompareExchange(ref _propertyChanged, newHandler, handler) != handler);
            }
        }
        #endregion

        #region Abstract members
        /// <summary>
        /// <para>Gets or sets the panning of the scene.</para>
        /// </summary>
        public abstract Vector Panning { get; set; }

        /// <summary>
        /// <para>Transforms a patient (world) coordinate into a projection coordinate.</para>
        /// </summary>
        public abstract Point3D PatientToProjection(Point3D worldCoord);

        /// <summary>
        /// <para>Transforms a projection coordinate into a patient (world) coordinate.</para>
        /// </summary>
        public abstract Point3D ProjectionToPatient(Point3D projectionCoord);

        /// <summary>
        /// <para>Determines whether a canvas position lies inside the ROI.</para>
        /// </summary>
        public abstract bool IsPointInsideROI(Point canvasPosition);

        /// <summary>
        /// <para>Clips a canvas position to the ROI.</para>
        /// </summary>
        public abstract Point ClipCanvasPositionToROI(Point canvasPosition);

        /// <summary>
        /// <para>Clips a bounding box in canvas space to the ROI.</para>
        /// </summary>
        public abstract Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb);

        /// <summary>
        /// <para>Pans the scene by the given delta within its bounds.</para>
        /// </summary>
        public abstract void BoundedPan(Vector delta);
        #endregion
 
        #region Properties
        /// <summary>
        /// <para>Gets the ROI, the 3D camera space, so everything which is visible on the scene is within the ROI</para>
        /// <para>Default, cube of 2 unit size </para>
        /// <para>x:[-1,1] y:[-1,1] z:[-1,1]</para>
        /// <para>Max Value = 2^31-1</para>
        /// </summary>
        public virtual RegionOfInterest RegionOfInterest
        {
            get { return _regionOfInterest; }
            set { _regionOfInterest = value; 
            }
        }

        /// <summary>
        /// <para>Calculate and return the resolution of the scene.</para>
        /// <para>It also gives good estimate of the thickness of the thinnest line which can be displayed.</para>
        /// </summary>
        /// <remarks>Measured in mm<see cref="CalculateResolution"/></remarks>
        public double Resolution
        {
            get
            {
                // Unlike the coordinate transforms, this property throws instead of returning NaN
                // when no device is attached, and ToString reads it.
                if (_renderDevice == null)
                    throw new InvalidOperationException("Resolution: No RenderDevice");
                var sceneExtent = SceneExtent;
                var dim = _renderDevice.FramebufferDimension;
                // Uses the framebuffer size, whereas CalculateRendertimeCanvasResolution uses the
                // canvas size at render time, so the two values differ whenever those sizes
                // differ.
                return CalculateResolution(sceneExtent.Radius, ZoomFactor, dim.X, dim.Y);
            }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the scaling factor of visual elements like the scale and orientation indication,
        /// the 3D anatomy objects or the laser markers.
        /// </para>
        /// </summary>
        public double VisualElementScaling
        {
            get { return _visualElementScaling; }
            set
            {
                _visualElementScaling = value;
            }
        }

        /// <summary>
        /// <para>Gets or set total Extentsize = Max - Min</para>
        /// </summary>
        public SceneExtent SceneExtent
        {
            get { return _sceneExtent; }
            set
            {
                _sceneExtent = value;
                RaisePropertyChanged("SceneExtent");
            }
        }

        /// <summary>
        /// <para>Gets or sets the zoom factor of the scene.</para>
        /// </summary>
        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set 
            {
                _zoomFactor = value;
            }
        }

        /// <summary>
        ///<para>Return the renderer group which will be used as default</para>   
        /// </summary>
        public virtual RendererGroupList DefaultRenderTargetGroup
        {
            get { return Rendering; }
        }

        /// <summary>
        ///<para>Return an interactor producer ot list of interactors which will be used as default</para>   
        /// </summary>
        public virtual InteractorGroup DefaultInteractorTargetGroup
        {
            get { return Interaction; }
        }
        #endregion

        /// <summary>
        /// <para>Dispose the scene.</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <para>Calculates the scene's resolution in current rendering time.</para>
        /// <para>This is the resolution of the next rendering round or the previous </para> 
        /// </summary>
        /// <remarks>Measured in mm</remarks>
        /// <returns>Scene's resolution in current rendering time, if not determinable NaN</returns>
        public double CalculateRendertimeCanvasResolution()
        {
            // A disposed scene or one without a device yields NaN rather than throwing.
            if (IsInValidInitialCondition())
                return Double.NaN;
            var rendertimeCanvasDimension = _renderDevice.RendertimeCanvasDimension;
            var sceneExtent = SceneExtent;
            return CalculateResolution(sceneExtent.Radius, ZoomFactor,
                rendertimeCanvasDimension.Width, rendertimeCanvasDimension.Height);
        }

        /// <summary>
        /// <para>Calculation of the orthographic resolution in image space.</para>
        /// <para>Resolution is dependent on the <see cref="RenderDevice"/> dims, the sceneRadius
        /// and the zoomfactor</para>
        /// </summary>
        /// <remarks>Measured in mm</remarks>
        public static double CalculateResolution(double sceneRadius, double zoomFactor,
                                               double width, double height)
        {
            // The smaller side bounds the visible scene diameter. For example, radius 100 mm, zoom
            // 2 and a 800x600 canvas give 2*100/(2*600) ≈ 0.167 mm per pixel. Zero zoom or a zero
            // dimension divides by zero and yields infinity or NaN.
            var minDimension = Math.Min(width, height);
            return 2.0 * sceneRadius / (zoomFactor * minDimension);
        }

        #region Transformations
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying to a local first keeps a concurrent unsubscribe from nulling the field
            // between the check and the call.
            var handler = _propertyChanged;
            if (handler == null) 
                return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// <para>Transforms a canvas pixel coordinate into a projection coordinate. Z-coord usually 0.5 </para> 
        /// </summary>
        /// <param name="viewportCoord">View coordinates.</param>
        /// <param name="depth">Depth value used.</param>
        /// <returns>Image space coordinates.</returns>
        public virtual Point3D CanvasPixelToProjection(Point viewportCoord, double depth)
        {
            if (IsInValidInitialCondition())
                return new Point3D(double.NaN, double.NaN, double.NaN);
            // Uses the device's current dimensions, not the dimensions at render time.
            return _renderDevice.CanvasPixelToWorld(viewportCoord, _renderDevice.CurrentDimensions, depth);
        }

        /// <summary>
        /// <para>Handle Canvas pixel and project it orthographic SceneBased coordinates</para>
        /// </summary>
        public virtual Point3D CanvasPixelToOrthographicProjection(Point viewportCoord, Matrix3D othoProj, double depth)
        {
            if (IsInValidInitialCondition())
                return new Point3D(double.NaN, double.NaN, double.NaN);
            return _renderDevice.OrthographicCanvasPixelToWorld(viewportCoord, othoProj, _renderDevice.CurrentDimensions, depth);
        }

        public virtual Point3D CanvasPixelToProjection(Point viewportCoord)
        {
            // 0.5 is the default depth shared by all the overloads that take no depth.
            return CanvasPixelToProjection(viewportCoord, 0.5);
        }

        /// <summary>
        /// <para>Transforms a canvas pixel coordinate into frame buffer pixel coordinate. </para>
        /// </summary>
        /// <param name="canvasPixelCoord">View coordinates</param>
        /// <returns>frame buffer pixel coordinates</returns>
        public virtual System.Windows.Point CanvasPixelToFramebuffer(Point canvasPixelCoord)
        {
            if (IsInValidInitialCondition())
                return new Point(double.NaN, double.NaN);
            return _renderDevice.CanvasPixelToFramebuffer(canvasPixelCoord, _renderDevice.CurrentDimensions);
        }

        /// <summary>
        /// <para>Transforms a framebuffer pixel coordinate into view coordinate. </para>
        /// </summary>
        /// <param name="framebufferPixelCoord">frame buffer pixel coordinates.</param>
        /// <returns>>View coordinates. framebuffer pixel coordinates</returns>
        public virtual Point FramebufferToCanvasPixel(Point framebufferPixelCoord)
        {
            if (IsInValidInitialCondition())
                return new Point(double.NaN, double.NaN);
            return _renderDevice.FramebufferToCanvasPixel(framebufferPixelCoord, _renderDevice.CurrentDimensions);
        }

        public Point3D FramebufferToProjection(Point framebufferPixel)
        {
            return FramebufferToProjection(framebufferPixel, 0.5);
        }

        /// <summary>
        /// Like its siblings, this returns NaN when the scene is disposed or has no render device.
        /// </summary>
        public virtual Point3D FramebufferToProjection(Point framebufferPixel, double depth)
        {
            if (IsInValidInitialCondition())
                return new Point3D(double.NaN, double.NaN, double.NaN);
            return  _renderDevice.Engine.FramebufferToWorld(new Point3D(framebufferPixel.X, framebufferPixel.Y, depth));
        }

        /// <summary>
        /// <para>Provides values to lookup clipping spaces and view ports: x and y [-1,1] z [0,1]</para>
        /// <para>x for left right, y for up down and z for far near</para>
        /// </summary>
        /// <param name="projectionCoord">Image space coordinate</param>
        /// <returns>view coordinates.</returns>
        public Point ProjectionToCanvas(Point3D projectionCoord)
        {
            double depth;
            // Reads _renderDevice directly, so the guard runs here first to produce NaN for a
            // missing device.
            if (IsInValidInitialCondition())
                return new Point(double.NaN, double.NaN);
            return ProjectionToCanvas(projectionCoord, this._renderDevice.CurrentDimensions, out depth);
        }

        /// <summary>
        /// <para>Provides values to lookup clipping spaces and viewports: x and y [-1,1] z [0,1]</para>
        /// <para>x for left right, y for up down and z for far near.</para>
        /// </summary>
        /// <param name="projectionCoord">Image space coordinate</param>
        /// <returns>view coordinates</returns>
        public virtual Point ProjectionToCanvas(Point3D projectionCoord, RenderDeviceDimensions dims)
        {
            double depth;
            return ProjectionToCanvas(projectionCoord, dims, out depth);
        }

        /// <summary>
        /// <para>Provides values to lookup clipping spaces and viewports: x and y [-1,1] z [0,1]</para>
        /// <para>x for left right, y for up down and z for far near.</para>
        /// </summary>
        /// <param name="projectionCoord">Image space coordinate</param> 
        /// <param name="depth">Calculated depth as output-field</param> 
        /// <returns>view coordinates and output depth</returns>
        public virtual Point ProjectionToCanvas(Point3D projectionCoord, out double depth)
        {
            // Same as above: the guard runs before CurrentDimensions is read.
            if (IsInValidInitialCondition())
            {
                depth = Double.NaN;
                return new Point(double.NaN, double.NaN);
            }
            return ProjectionToCanvas(projectionCoord, _renderDevice.CurrentDimensions, out depth);
        }

        /// <summary>
        /// <para>Provides values to lookup clipping spaces and view ports: x and y [-1,1] z [0,1]</para>
        /// <para>x for left right, y for up down and z for far near.</para>
        /// </summary>
        /// <param name="projectionCoord">Image space coordinate</param>
        /// <param name="depth">Calculated depth as output-field</param> 
        /// <returns>view coordinates and output depth</returns>
        public virtual Point ProjectionToCanvas(Point3D projectionCoord, RenderDeviceDimensions dims, out double depth)
        {
            if (IsInValidInitialCondition())
            {
                depth = Double.NaN;
                return new Point(double.NaN, double.NaN);
            }
            return _renderDevice.WorldToCanvasPixel(projectionCoord, dims, out depth);
        }

        /// <summary>
        /// <para>Provides values to lookup clipping spaces and view ports: x and y [-1,1] z [0,1]</para>
        /// <para>x for left right, y for up down and z for far near.</para>
        /// </summary>
        /// <param name="projectionCoord">Image space coordinate</param>
        /// <returns>frame buffer pixel coordinates.</returns>
        public virtual Point ProjectionToFramebuffer(Point3D projectionCoord)
        {
            if (IsInValidInitialCondition())
                return new Point(double.NaN, double.NaN);
            var coordinate = _renderDevice.Engine.WorldToFramebuffer(projectionCoord);
            return new Point(coordinate.X, coordinate.Y);
        }

        /// <summary>
        /// <para>Provides values to lookup clipping spaces and view ports: x and y [-1,1] z [0,1]</para>
        /// <para>x for left right, y for up down and z for far near.</para>
        /// </summary>
        /// <param name="projectionCoord">Image space coordinate</param>
        /// <param name="depth">Calculated depth as output field</param>
        /// <returns>frame buffer pixel coordinates and depth as output field.</returns>
        public virtual Point ProjectionToFramebuffer(Point3D projectionCoord, out double depth)
        {
            if (IsInValidInitialCondition())
            {
                depth = Double.NaN;
                return new Point(double.NaN, double.NaN);
            }
            var coordinate = _renderDevice.Engine.WorldToFramebuffer(projectionCoord);
            depth = coordinate.Z;
            return new Point(coordinate.X, coordinate.Y);
        }

        /// <param name="worldCoord">World coordinates</param>
        /// <returns>View coordinates</returns>
        public Point PatientToCanvas(Point3D worldCoord, out double depth)
        {
            // Goes through the abstract PatientToProjection first, so the patient-space mapping is
            // defined by the derived scene.
            return ProjectionToCanvas(PatientToProjection(worldCoord), out depth);
        }
        /// <param name="worldCoord">World coordinates</param>
        /// <returns>screen coordinates</returns>
        public Point PatientToCanvas(Point3D worldCoord, RenderDeviceDimensions dims)
        {
            return ProjectionToCanvas(PatientToProjection(worldCoord),dims);
        }
        /// <param name="worldCoord">World coordinates</param>
        /// <returns>screen coordinates</returns>
        public Point PatientToCanvas(Point3D worldCoord)
        {
            return ProjectionToCanvas(PatientToProjection(worldCoord));
        }

        /// <returns>world coordinates</returns>
        public Point3D CanvasToPatient(Point canvasCoord)
        {
            return CanvasToPatient(canvasCoord, 0.5);
        }

        /// <returns>world coordinates</returns>
        public Point3D CanvasToPatient(Point canvasCoord, double depth)
        {
            // Canvas to projection, then to patient. A NaN projection from a missing device is
            // passed straight to ProjectionToPatient.
            return ProjectionToPatient(CanvasPixelToProjection(canvasCoord, depth));
        }

        /// <param name="worldCoord">World coordinates</param>         
        /// <returns>framebuffer coordinates</returns>
        public Point PatientToFramebuffer(Point3D worldCoord, out double depth)
        {
            return ProjectionToFramebuffer(PatientToProjection(worldCoord), out depth);
        }

        /// <param name="worldCoord">World coordinates</param>
        /// <returns>framebuffer coordinates</returns>
        public Point PatientToFramebuffer(Point3D worldCoord)
        {
            return ProjectionToFramebuffer(PatientToProjection(worldCoord));
        }

        /// <summary>
        /// <para>Calculate the position of a canvas point with an orthographic projection</para>
        /// <para>Used for example to get the world position of the mouse cursor</para>
        /// </summary>
        public Point3D CalculateScenePositionFromCanvasPoint(Point canvasCoord, Matrix3D orthoProjectionmatrix, double depth)
        {
            var position = CanvasPixelToOrthographicProjection(canvasCoord, orthoProjectionmatrix, depth);
            return ProjectionToPatient(position);
        }

        /// <summary>
        /// Calculates the 3D world position of a mouse position
        /// </summary>
        public Point3D FramebufferToPatient(Point canvasCoord)
        {
            return FramebufferToPatient(canvasCoord, 0.5);
        }

        /// <summary>
        /// Calculates the 3D world position of a mouse position
        /// </summary>
        public Point3D FramebufferToPatient(Point canvasCoord, double depth)
        {
            return ProjectionToPatient(FramebufferToProjection(canvasCoord,depth));
        }

        public void CalculateProjectedRoiBoundingBox(out Rect frameBufferRect, out Rect canvasRect, 
                                                Matrix3D worldToSliceTransform)
        {
            // Dimensions are read from the device with no null check, so a missing device throws
            // here.
            CalculateProjectedRoiBoundingBox(_renderDevice.CurrentDimensions, out frameBufferRect, out canvasRect, worldToSliceTransform);
        }          

        /// <summary>
        /// <para>Calculates the ROI-<see cref="RegionOfInterest"/> projected frame buffer 
        /// and screen space rects.</para>
        /// </summary> 
        /// <param name="frameBufferRect">The <see cref="Rect"/> in frame buffer space.</param>
        /// <param name="canvasRect">The <see cref="Rect"/> in screen space.</param>
        /// <param name="worldToProjectionPlane">The projection plane is any plane, which is
        /// orthogonal to the projection plane, like <see cref="FlatPanel"/>.</param>
        public virtual void CalculateProjectedRoiBoundingBox(RenderDeviceDimensions dim, out Rect frameBufferRect, out Rect canvasRect,
                                                Matrix3D worldToProjectionPlane)
        {
            // A missing ROI gives a 1x1 placeholder rect at the origin in both spaces rather than
            // an empty rect.
            if (RegionOfInterest == null)
            {
                frameBufferRect = new Rect(new Point(0, 0), new Size(1, 1));
                canvasRect = new Rect(new Point(0, 0), new Size(1, 1));
                return;
            }

            var roiCorners = RegionOfInterest.GetCornerPoints().ToList();

            // At least two corners are needed to span a rectangle.
            if (roiCorners.Count < 2)
                throw new InvalidOperationException("Focus Roi is not set.");

            // These queries are lazy and run each ROI-to-world transform twice, once per output
            // rect, when GetBoundingRect enumerates them.
            var framebufferCoords =
                roiCorners
                .Select(p => RegionOfInterest.RoiToWorld(p))
                .Select(p => worldToProjectionPlane.Transform(p))
                .Select(p => ProjectionToFramebuffer(p));

            var screenPoints =
                roiCorners
                .Select(p => RegionOfInterest.RoiToWorld( p))
                .Select(p => worldToProjectionPlane.Transform(p))
                .Select(p => ProjectionToCanvas(p,dim)); 

            //calculate the bounding box of the focus ROI in texture coords
            frameBufferRect = framebufferCoords.GetBoundingRect();

            //calculate the bounding box of the focus ROI in screen space
            canvasRect = screenPoints.GetBoundingRect();
        }

        #endregion
      
        #region static

        public static List<Scene> VisibleSceneList
        {
            // Every read both snapshots the live scenes and prunes dead entries, so the list is
            // mutated inside a getter. Callers receive a new list that is safe to change.
            get
            {
                var ret = new List<Scene>();
                List<OwsWeakReference<Scene>> deadSceneList = null;
                foreach (var weakReference in _visibleSceneList)
                {
                    var scene = weakReference.Target;
                    if (scene != null)
                        ret.Add(scene);
                    else
                    {
                        Console.WriteLine("Removing broken weak reference");
                        if (deadSceneList == null)
                            deadSceneList = new List<OwsWeakReference<Scene>>();
                        deadSceneList.Add(weakReference);
                    }
                }
                // Removal is deferred until after the loop because changing _visibleSceneList
                // during foreach would invalidate the enumerator.
                if (deadSceneList != null)
                    deadSceneList.ForEach(item => _visibleSceneList.Remove(item));
                return ret;
            }
        }

        #endregion
        
        #region Properties


        /// <summary>
        /// <para>Gets or sets the current interactors of this scene</para>
        /// </summary>
        public InteractionController Interaction
        {
            get { return _interaction; }
            private  set
            {
                _interaction = value;
            }
        }

        /// <summary>
        /// A List which contains the models to visualize.
        /// </summary>
        public List<SceneModelBase> SceneModels
        {
            get { return _sceneRenderers; }
        }

        /// <summary>
        /// <para>Gets or sets the margin, in terms of canvas pixels, within which an interactor
        /// will consider an interaction with a "special" volume, e.g. plane, or an iso surface.</para>
        /// <para>Set to a default of 5 (px)</para>
        /// </summary>
        public double ToleranceMargin
        {
            get { return _toleranceMargin; }
            set
            {
                _toleranceMargin = value;
            }
        }

        public IRenderDevice RenderDevice
        {
            get
            {
                return _renderDevice;
            }
            // Rendering stays disabled while the device is swapped, so no render runs against a
            // half-attached device. It is re-enabled even when the new value is null, and
            // RenderScene then returns early on the null device.
            set
            {
                Rendering.Enabled = false;
                // The previous interaction device is always detached. A new one is attached only
                // when the render device also implements IInteractionDevice.
                Interaction.InteractionDevice = null;
                _renderDevice = value;

                if (_renderDevice != null)
                {
                    // Links back from the engine to this scene. The RenderingStateChanging filter
                    // compares against this reference.
                    _renderDevice.Engine.Scene = this;
                    Rendering.RenderDevice = _renderDevice;
                    var interactionDevice = value as IInteractionDevice;
                    if (interactionDevice != null)
                        Interaction.InteractionDevice = interactionDevice;
                }
                Rendering.Enabled = true;

            }
        }

        #endregion

        #region protected implementation
        protected virtual void OnRenderingStateChanged(object sender, RenderingStateChangingEventArgs eventArgs)
        {
            // Events with no scene carry nothing for this view. Only Finished events for this
            // exact instance are passed on.
            if (eventArgs.Scene == null)
            {
                return;
            }

            if (eventArgs.Scene == this)
            {
                switch (eventArgs.State)
                {
                    case RenderingStateChangingEventArgs.RenderingState.Finished:
                        OnFinishedRenderingInternal(eventArgs.LogicalTime);
                        break;
                }
            }
        }

        private void OnFinishedRenderingInternal(TimeSpan logicalTime)
        {
            OnFinishedRenderingOverride(logicalTime);
        }

        protected virtual void OnFinishedRenderingOverride(TimeSpan logicalTime)
        {
        }

        /// <summary>
        /// <para>Clamps interactor position to value with ROI of a viewport</para>
        /// </summary>
        protected virtual Point ClampCanvasPosition(Point canvasPosition, Rect canvasBounds)
        {
            // A point outside the bounds is pinned to the nearest edge. For example, x=-3 with
            // bounds X=0 and Width=100 becomes 0, and x=120 becomes 100.
            var x = Math.Min(Math.Max(canvasPosition.X, canvasBounds.X), canvasBounds.X + canvasBounds.Width);
            var y = Math.Min(Math.Max(canvasPosition.Y, canvasBounds.Y), canvasBounds.Y + canvasBounds.Height);
            return new Point(x, y);
        }

        protected internal RenderingController Rendering
        {
            get { return _renderingController;}
        }

        public static void RenderVisibleScenes()
        {
            // Includes every scene still reachable, even disposed ones, because Dispose does not
            // unregister. Those return MinValue from RenderScene because their device is null.
            VisibleSceneList.ForEach(scene => scene.RenderScene());
        }
        #endregion
  
        
        /// <summary>
        /// <para>Wait until the asynchronous projection image generation has finished and 
        /// finish SceneModels renderings</para>
        /// </summary>
        public void ForceSynchronousProjectionImageGeneration()
        {
            foreach (var sceneModelBase in SceneModels)
            {
                // This only sets flags on each model. Whether anything waits depends on the
                // models.
                sceneModelBase.ForceSynchronousProjectionImageGeneration = true;
            }
        }

        public void ForceProjectionImageGeneration()
        {
            foreach (var sceneModelBase in SceneModels)
            {
                sceneModelBase.ForceProjectionImageGeneration = true;
            }
        }

        /// <summary>
        /// <para>Copies the current render buffer to screen if <see cref="RenderingController.Enabled"/>
        /// is <c>true</c>.</para>
        /// </summary> 
        /// <returns>The logical rendering time.</returns>
        public TimeSpan RenderScene()
        {
            // TimeSpan.MinValue means nothing was rendered, either because there is no device or
            // because rendering is disabled.
            if (_renderDevice == null)
                return TimeSpan.MinValue;
            if (!this.Rendering.Enabled)
                return TimeSpan.MinValue;
            return _renderDevice.Render();
        }
        
        public override string ToString()
        {
            // Resolution throws when there is no device, so ToString also throws in that case
            // despite the null checks that follow.
            return
                String.Format("Scene (Resolution:{0}, SceneRadius:{1}, ZoomFactor:{2}), CurrentCanvasDimension:{3}, RendertimeCanvasDimension:{4}, FrameBufferDimension:{5}",
                Resolution, SceneExtent.Radius, ZoomFactor, RenderDevice != null ? RenderDevice.CurrentCanvasDimension : System.Windows.Size.Empty, RenderDevice != null ? RenderDevice.RendertimeCanvasDimension : System.Windows.Size.Empty, RenderDevice!=null ? RenderDevice.FramebufferDimension : new  Dimension(0,0));
        }      
        #region private implementation

        private bool IsInValidInitialCondition()
        {
            if (_disposed)
                return true;
            if (_renderDevice == null)
                return true;
            return false;
        }
        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Invokes the Dispose(bool disposing) with disposing = true.
        /// </summary>
        /// <param name="disposing">if true cleans up managed and unmanaged resources, otherwise only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposal runs once; later calls do nothing.
            if (_disposed)
                return;

            if (disposing)
            {
                // Models are deactivated before the list is cleared, so each gets a chance to
                // release its own resources.
                foreach (var sceneRenderer in _sceneRenderers)
                {
                    sceneRenderer.Deactivate();
                }
                _sceneRenderers.Clear();
                // The device is detached before the controller is disposed, and Interaction is set
                // to null afterwards, so later use of Interaction or RenderDevice's setter will
                // throw.
                Interaction.InteractionDevice = null;
                Interaction.Dispose();
                Interaction = null;

                // Dropping the device makes every guarded transform return NaN from now on.
                _renderDevice = null;

                // Unsubscribes the same handler instance that was cast and added in the
                // constructor.
                RenderEngine.RenderingStateChanging -= (EventHandler<RenderingStateChangingEventArgs>)_renderingStateHandler;
            }

            _disposed = true;
        }
        #endregion
    }
}
