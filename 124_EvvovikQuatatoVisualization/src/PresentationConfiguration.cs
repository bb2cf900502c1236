namespace Evvovik.Quatato.Visualization
{
    using System.Windows;

    /// <summary>
    /// This class is used in an attempt to 
    /// centralize displayed dimension config.
    /// These settings are initialized based upon 
    /// default values. The default values are generally 
    /// tuned for mid to high performance PCs. When 
    /// an application is initializing, it may opt to 
    /// read in some user preferences and adjust these
    /// settings accordingly.
    /// </summary>
    public abstract class PresentationConfiguration
    {
        /// <summary>
        /// DEFAULT_SIZE, MIN_SIZE and MaximumRenderSizeFromConfig are never assigned in the code
        /// shown, so the presets copy whatever values they hold at the time of the call.
        /// </summary>
        private static readonly Size DEFAULT_SIZE;
        private static readonly Size MIN_SIZE;
        /// <summary>
        /// Stays false unless assigned elsewhere, so the mid and high presets turn anti-aliasing
        /// off unless a configured value has been read in.
        /// </summary>
        private static bool _antiAliasingSettingsFromConfig = false;

        public static bool DebugRotationControl { get; set; }
        public static int AnnotationFontSize { get; set; }
        public static bool IsLighting { get; set; }
        public static bool IsWireframeRendering { get; set; }
        public static int RadiusXrayMouse { get; set; }
        public static bool IsSurfaceClippingEnabled { get; set; }
        public static bool OptimizeSlices { get; set; }

        /// <summary>
        /// render some images at max
        /// </summary>
        public static Size MaximumRenderSize { get; set; }

        public static Size InteractionRenderSize { get; set; }

        /// <summary>
        /// The max size a panorama image can be
        /// </summary>
        public static Size MaximumPanoramaSize { get; set; }

        /// <summary>
        /// Contraints for the view 3d
        /// </summary>
        public static int View3DMaximumVoxelCount { get; set; }

        public static int View3DSlices { get; set; }

        /// <summary>
        /// when this is true, <see cref="View3DMaximumVoxelCount"/> will use <see cref="View3DLoresMaximumVoxelCount"/>
        /// </summary>
        public static bool View3DLoresMode { get; set; }

        public static int View3DLoresMaximumVoxelCount { get; set; }
        public static int View3DLoresSlices { get; set; }
        public static bool RenderBoundingBox { get; set; }
        public static int BricksPerAxis { get; set; }
        public static int SliceOrientations { get; set; }
        public static bool UseMultiOrientedBricking { get; set; }
        public static int BrickCount { get; set; }
        public static int VoxelAlphaTolerance { get; set; }
        public static int EmptyBrickThreshold { get; set; }

        public static bool AdvancedRendering { get; set; }
        /// <summary>
        /// draws slices red, anterior slice green, transfer function gray scale...
        /// </summary>
        public static bool DebugTransferFunction { get; set; }

        /// <summary>
        /// this is just to keep multiple people from setting
        /// their settings. For low performance understand that
        /// the user has to change settings directly 
        /// </summary>
        public static bool HighPerformance { get; set; }

        public static bool EnableAntiAliasing { get; set; }

        /// <summary>
        /// this is the field of view in degrees that the 3d scene uses
        /// </summary>
        public static double FOV { get; set; }

        /// <summary>
        /// this is the pitch rotation (concave, convex) that is used in the 3d scene.
        /// </summary>
        public static double Pitch { get; set; }

        private static Size MaximumRenderSizeFromConfig { get; }

        /// <summary>
        /// Cheapest preset: no anti-aliasing, no advanced rendering or lighting, and low-resolution
        /// 3D limits. Render and panorama sizes drop to MIN_SIZE and interaction renders to 256 x
        /// 256.
        /// </summary>
        public static void SetToLowPerformance()
        {
            EnableAntiAliasing = false;
            AdvancedRendering = false;
            HighPerformance = false;
            IsLighting = false;
            // Turns on low-resolution mode, whose summary says the voxel limit then comes from
            // View3DLoresMaximumVoxelCount.
            View3DLoresMode = true;
            MaximumRenderSize = MIN_SIZE;
            InteractionRenderSize = new Size(256, 256);
            MaximumPanoramaSize = MIN_SIZE;
        }

        /// <summary>
        /// Middle preset: advanced rendering on, but 3D stays low-resolution and interaction
        /// renders are 512 x 512. Anti-aliasing and the maximum render size follow the configured
        /// values.
        /// </summary>
        public static void SetToMidPerformance()
        {
            AdvancedRendering = true;
            HighPerformance = false;
            View3DLoresMode = true;
            IsLighting = false;
            EnableAntiAliasing = _antiAliasingSettingsFromConfig;
            // Takes the configured maximum instead of a fixed size, unlike the low preset.
            MaximumRenderSize = PresentationConfiguration.MaximumRenderSizeFromConfig;
            InteractionRenderSize = new Size(512, 512);
            MaximumPanoramaSize = DEFAULT_SIZE;
        }

        /// <summary>
        /// Only preset that sets HighPerformance and leaves low-resolution 3D mode. Lighting stays
        /// off here as well.
        /// </summary>
        public static void SetToHighPerformance()
        {
            AdvancedRendering = true;
            HighPerformance = true;
            View3DLoresMode = false;
            IsLighting = false;
            EnableAntiAliasing = _antiAliasingSettingsFromConfig;
            MaximumRenderSize = PresentationConfiguration.MaximumRenderSizeFromConfig;
            // Interaction renders use MIN_SIZE here, while the mid preset uses 512 x 512.
            InteractionRenderSize = MIN_SIZE;
            MaximumPanoramaSize = DEFAULT_SIZE;
        }
    }
}
