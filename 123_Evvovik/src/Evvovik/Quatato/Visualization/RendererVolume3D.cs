/*
 * Wraps a native DirectX volume renderer for a 3D scene and ties it to the volume scene model that
 * created it. The constructor checks that the scene's render engine is RenderEngineDX and takes
 * the engine's D3D device. It then subscribes to the model's VRSettings.SurfaceChanged and to the
 * engine's static before and after device-reset events. Those callbacks and VolumeSize forward to
 * the DX renderer object, each behind a null check, so they do nothing while that object does not
 * exist. Dispose removes all three subscriptions and disposes the DX renderer.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using Domain;
    using VelnoLin.Tools.CppCliLib;
    using VelnoLin.Infrastructure.Core.Weak;
    using Evvovik.Quatato.RenderEngineDX;
    using Evvovik.Quatato.Visualization.DX;

    public class RendererVolume3D : Renderer<Scene3D>
    {
        #region Fields

        private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererVolume3D));
        private RenderModes3D m_RenderModes;
        /// <summary>
        /// Starts as IntPtr.Zero and is read and written only through DepthMapPtr.
        /// </summary>
        private IntPtr m_DepthMapPtr;
        private Evvovik.Quatato.Visualization.Scene3D m_view;
        private SceneModelVolume3D m_SceneModel;
        private DXVolumeRenderer m_pDXRenderer;
        /// <summary>
        /// A size of (-1, -1) cannot match any real framebuffer size.
        /// </summary>
        private VelnoLin.Tools.CppCliLib.Dimension m_previousOffscreenSize;
        private VelnoLin.Tools.CppCliLib.Dimension m_currentOffscreenSize;
        private IntPtr m_pDevice;
        private bool m_isSurfaceClippingEnabled;
        private WeakEventHandler m_OnBeforeDeviceResetHandler;
        private WeakEventHandler m_OnAfterDeviceResetHandler;

        #endregion Fields

        #region Constructor

        public RendererVolume3D(PriorityInfo priority, Evvovik.Quatato.Visualization.Scene3D scene, SceneModelVolume3D sceneModel)
            : base(priority, scene)
        {
            m_pDXRenderer = null;
            // Any exception in the try block leaves this flag false, including the
            // InvalidOperationException for a non-DX engine. The finally block then disposes the
            // base part before the exception propagates.
            bool constructedSuccessfully = false;
            try
            {
                m_DepthMapPtr = IntPtr.Zero;
                m_RenderModes = new RenderModes3D();

                // The engine type is checked before any handler is subscribed, so a scene without
                // a DX engine fails without registering anything.
                if (!(scene.RenderDevice.Engine is RenderEngineDX))
                {
                    throw new InvalidOperationException("RendererVolume3D requires a RenderEngineDX");
                }

                m_pDevice = RenderEngineDX.D3DDevice;

                m_SceneModel = sceneModel;

                // Register events
                m_SceneModel.VRSettings.SurfaceChanged += SurfaceChangedHandler;

                m_view = scene;

                // default offscreen size of -1: invalidate it
                m_previousOffscreenSize.X = -1;
                m_previousOffscreenSize.Y = -1;

                Dimension d = ((Scene)m_view).RenderDevice.FramebufferDimension;

                // The wrappers are kept in fields so that disposal can remove exactly the handlers
                // added here.
                m_OnBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
                m_OnAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
                RenderEngineDX.OnBeforeDeviceReset += (EventHandler)m_OnBeforeDeviceResetHandler;
                RenderEngineDX.OnAfterDeviceReset += (EventHandler)m_OnAfterDeviceResetHandler;
                
                // Read once at construction, so later configuration changes are not seen by this
                // renderer.
                m_isSurfaceClippingEnabled = PresentationConfiguration.IsSurfaceClippingEnabled;

                constructedSuccessfully = true;
            }
            finally
            {
                if (constructedSuccessfully == false)
                {
                    base.Dispose(true);
                }
            }
        }

        #endregion Constructor

        #region Properties

        public bool FrontToBackTechnique
        {
            get { return false; }
        }

        public RenderModes3D RenderModes
        {
            get { return m_RenderModes; }
            set { m_RenderModes = value; }
        }

        public IntPtr DepthMapPtr
        {
            get { return m_DepthMapPtr; }
            set { m_DepthMapPtr = value; }
        }

        #endregion Properties

        #region Methods

        public void SetDefaultRenderMode()
        {
            RenderModes.SetDefaults();

        }

        /// <summary>
        /// Passes the small-texture choice on to the DX renderer and does nothing when there is
        /// none.
        /// </summary>
        public void VolumeSize(bool useSmall)
        {
            if (m_pDXRenderer != null)
                m_pDXRenderer.SetUseSmallTexture(useSmall);
        }

        public override void OnRenderDeviceChanged()
        {

        }

        void SurfaceChangedHandler(object sender, SurfaceChangedEventArgs args)
        {
            ActivateRenderSettings(args.IsSurfaceEnabled);
        }

        /// <summary>
        /// Rebuilds the technique for the current volume and invalidates the transfer function;
        /// the technique is skipped until the DX renderer exists.
        /// </summary>
        private void ActivateRenderSettings(bool isSurfaceEnabled)
        {
            // Copied to a local because SetupTechnique takes the ID by ref, and a property cannot
            // be passed by ref.
            Guid volID = m_SceneModel.VolumeID;
            if (m_pDXRenderer != null)
                m_pDXRenderer.SetupTechnique(ref volID);
            // Runs whether or not the DX renderer exists, so every surface change marks the
            // transfer function invalid.
            m_SceneModel.VRSettings.InvalidateTransferFunction();
        }

        /// <summary>
        ///   The device is about to be reset. Lets the volume renderer release its device resources.
        /// </summary>
        /// <param name="sender">The RenderDevice sender.</param>
        /// <param name="args">Event Arguments.</param>
        private void BeforeDeviceReset(object sender, EventArgs args)
        {
            if (m_pDXRenderer != null)
            {
                m_pDXRenderer.OnLostDevice();
            }
        }

        /// <summary>
        /// Counterpart of BeforeDeviceReset: after the engine reports the reset, it calls
        /// OnResetDevice on the DX renderer.
        /// </summary>
        private void AfterDeviceReset(object sender, EventArgs args)
        {
            if (m_pDXRenderer != null)
            {
                m_pDXRenderer.OnResetDevice();
            }
        }

        /// <summary>
        /// Returns the logger instance.
        /// </summary>
        private static log4net.ILog Logger
        {
            get { return s_Logger; }
        }

        /// <summary>
        /// Compute the offscreen size as half of the framebuffer size.
        /// </summary>
        /// <returns>Offscreen size.</returns>
        private Dimension ComputeOffscreenSize()
        {
            Dimension offscreenSize;
            Dimension framebufferSize = m_view.RenderDevice.FramebufferDimension;

            Dimension winsize = m_view.RenderDevice.FramebufferDimension;

            // Both values come from the same device's FramebufferDimension. For example, a 1024 x
            // 768 framebuffer gives an offscreen size of 512 x 384.
            offscreenSize = new Dimension(winsize.X / 2, framebufferSize.Y / 2); 
            return offscreenSize;
        }

        protected override void Dispose(bool disposing)
        {
            // On the disposing path, managed cleanup runs first and base.Dispose(true) runs in
            // finally even if that cleanup throws. The other path only calls the base.
            if (disposing)
            {
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        private void DisposeManagedResources()
        {
            // Removing the model subscription and the static engine subscriptions stops callbacks
            // into this renderer after disposal.
            m_SceneModel.VRSettings.SurfaceChanged -= SurfaceChangedHandler;

            RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (EventHandler)m_OnAfterDeviceResetHandler;

            if (m_pDXRenderer != null)
            {
                m_pDXRenderer.Dispose();
                m_pDXRenderer = null;
            }

            
        }

        #endregion Methods
    }
}
