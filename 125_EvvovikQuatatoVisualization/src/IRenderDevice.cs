using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Windows.Threading;
using VelnoLin.Tools.Visualization;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Rendering surface contract that raises property change notifications, so bindings can follow
    /// size, camera and limit changes. Conversions between canvas, framebuffer and world space take
    /// an explicit RenderDeviceDimensions value. Callers can then map coordinates against the
    /// dimensions of the frame that was actually rendered (RendertimeDimensions) rather than the
    /// live canvas (CurrentDimensions). These two can differ while the window is resized or when
    /// the render size limit caps the rendered canvas below the on-screen size. Mixing them shifts
    /// picks and overlays away from what is drawn, so pass the same dimensions to every conversion
    /// of one operation.
    /// </summary>
    public interface IRenderDevice : INotifyPropertyChanged
    {
        #region Public members

        /// <summary>
        /// The current dispatcher of the rendering thread;
        /// It serves as the mechanism for execution of actions in the main application under
        /// the maintained dispatch priority policy from the referencing application.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// The logical time since the beginning of the current rendering operation.
        /// </summary>
        TimeSpan LogicalTime { get; }

        /// <summary>
        /// The physical canvas size at the current moment
        /// </summary>
        Size CurrentCanvasDimension { get; }

        /// <summary>
        /// The physical canvas size for the rendering operation.
        /// Always smaller or equal to <b>CurrentCanvasDimension</b>
        /// </summary>
        Size RendertimeCanvasDimension { get; }

        /// <summary>
        /// The off-screen framebuffer dimension at the time of the rendering
        /// operation.
        /// </summary>
        Dimension FramebufferDimension { get; }

        /// <summary>
        /// The maximal dimensions of the rendering operation limit canvas.
        /// Specification of this value will normally cause the <b>RenderSizeLimitChanged</b> 
        /// event to fire.
        /// </summary>
        Size CurrentRenderSizeLimit { get; set; }

        /// <summary>
        /// The absolute dimensions of the current rendering operation expressed as a stucture
        /// </summary>
        RenderDeviceDimensions CurrentDimensions { get; }

        /// <summary>
        /// The absolute dimensions of the rendering operation expressed as a structure
        /// </summary>
        RenderDeviceDimensions RendertimeDimensions { get; }

        /// <summary>
        /// The current camera of this object instance
        /// </summary>
        CompiledCamera Camera { get; }

        /// <summary>
        /// The rendering engine of this object instance
        /// </summary>
        RenderEngine Engine { get; }
        #endregion

        #region Operations
        /// <summary>
        /// Maps a physical three-dimensional position into the physical canvas coordinate space
        /// when applying the renderdevice dimensions specified
        /// in <param name="worldCoord">worldCoord</param>.
        /// The returned position is located on the support plane of the near clipping plane.
        /// See its geometric property with respect to the physical eye position to infer the parameters
        /// of the transformation.
        /// </summary>
        /// <param name="worldCoord">Physical space position to be transformed.</param>
        /// <param name="dims">The rendering operation's dimensions.</param>
        /// <returns>canvasCoord Resulting physical canvas position.</returns>
        Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions dims);

        /// <summary>
        /// Maps a physical three-dimensional position into the physical canvas coordinate space
        /// applying the renderdevice dimensions specified in <param name="worldCoord">worldCoord</param>
        /// it also returns the <param name="depth">depth</param> on the clipping plane.
        /// </summary>
        /// <param name="worldCoord">Physical space position to be transformed.</param>
        /// <param name="dims">The rendering operation's dimensions.</param>
        /// <param name="depth">The depth of the clipping plane</param>
        /// <returns>canvasCoord Resulting physical canvas position.</returns>
        Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions dims, out double depth);

        /// <summary>
        /// Maps a position within the physical on-screen canvas space to a position in
        /// physical off-screen framebuffer space, using the rendering operation's dimensions.
        /// </summary>
        /// <param name="canvasPixelCoord">Physical on-screen canvas position to be transformed</param>
        /// <param name="dims">The rendering operation's dimensions.</param>
        /// <returns>framebufferCoord Resulting off-screen framebuffer coordinates</returns>
        Point CanvasPixelToFramebuffer(Point canvasPixelCoord, RenderDeviceDimensions dims);

        /// <summary>
        /// Maps a physical canvas position onto the near clipping plane.
        /// This operation can be used to generate rays for performing hittests with OpenGL objects
        /// </summary>
        /// <param name="canvasPixelCoord">Physical canvas position to be transformed</param>
        /// <param name="dims">The rendering operation's dimensions.</param>
        /// <returns>worldPos Resulting position on the near clipping plane as viewed from eye position</returns>
        Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions dims);

        /// <summary>
        /// Orthographic counterpart of CanvasPixelToWorld: the caller supplies the orthographic
        /// projection and the depth of the target plane. Unlike the perspective overloads, rays
        /// built from it run parallel to the view direction, so two depths give the ray's start and
        /// direction. It takes the same projection as WorldToOrthographicCanvasPixel, so a world
        /// point mapped to the canvas and back at its own depth should land on the same position.
        /// </summary>
        Point3D OrthographicCanvasPixelToWorld(Point viewportCoord, Matrix3D othoProj, RenderDeviceDimensions renderDeviceCurrentDimensions, double depth);

        /// <summary>
        /// Maps a physical canvas position onto the provided clipping plane.
        /// This operation can be used to generate rays for performing hittests with OpenGL objects
        /// </summary>
        /// <param name="canvasPixelCoord">Physical canvas position to be transformed</param>
        /// <param name="dims">The rendering operation's dimensions.</param>
        /// <param name="depth">The depth of the clipping plane</param>
        /// <returns>worldPos Resulting position on the near clipping plane as viewed from eye position</returns>
        Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions dims, double depth);

        /// <summary>
        /// Maps a position in physical off-screen framebuffer space to a position within the 
        /// physical on-screen canvas space. This operation takes into account the current
        /// dispatch policy. Although typically the framebuffer resolution is lower than the
        /// resolution of the device's resolution in which the on-screen space is specified,
        /// this may differ when rendering operations under reduced dispatch policy. Specifically,
        /// under such lowered load settings, the on-screen may be smaller or larger than the
        /// off-screen resolution.
        /// </summary>
        /// <param name="framebufferCoord">Physical coordinate in off-screen framebuffer</param>
        /// <param name="dims">The rendering operation's dimensions.</param>
        /// <returns>canvasPixelCoord Resulting on-screen pixel coordinates</returns>
        Point FramebufferToCanvasPixel(Point framebufferCoord, RenderDeviceDimensions dims);

        /// <summary>
        /// Maps a physical three-dimensional position into the physical canvas coordinate space
        /// using the provided orthographic projection and rendering operation's dimensions.
        /// </summary>
        /// <param name="worldPos">Physical space position to be transformed.</param>
        /// <param name="othoProj">The orthographic projection matrix.</param>
        /// <param name="renderDeviceCurrentDimensions">The rendering operation's dimensions.</param>
        /// <returns>canvasPixelCoord Resulting on-screen pixel coordinates</returns>
        Point WorldToOrthographicCanvasPixel(Point3D worldPos, Matrix3D othoProj, RenderDeviceDimensions renderDeviceCurrentDimensions);

        /// <summary>
        /// Performs a rendering operation under the current policies
        /// </summary>
        TimeSpan Render();

        #endregion

        #region Operations

        /// <summary>
        /// Shuts down the rendering device, associated dispatcher/model camera and all other resources.
        /// This is a terminal operation, from which the instance can not be recovered.
        /// This destroys the overall rendering model, and is intended only for application shutdown.
        /// </summary>
        void Shutdown();

        #endregion

    }

    /// <summary>
    /// A rendering operation dimension contains all relevant information
    /// for rendering a 3D scene. Specifically, it includes
    /// - canvas size, the actual visual size of the rendering, i.e. in windows, pixels etc.
    /// - canvas resolution, in pixels per unit, i.e. pixels per millimeter
    /// - the physical panning of the canvas
    /// - the physical framebufferdimension used for rendering
    /// </summary>
    public struct RenderDeviceDimensions
    {
        /// <summary>
        /// The current absolute canvas dimensions
        /// </summary>
        public Size CanvasDimension;

        /// <summary>
        /// The current absolute resolution in pixel per millimeter
        /// </summary>
        public Double CanvasResolution;

        /// <summary>
        /// The current framebuffer dimension
        /// </summary>
        public Dimension FramebufferDimension;

        /// <summary>
        /// The physical panning offset applied for the current rendering
        /// configuration
        /// </summary>
        public Vector Panning;

        /// <summary>
        /// The physical zomFactor applied to the vision-frustrum
        /// </summary>
        public Double ZoomFactor;
    }
}
