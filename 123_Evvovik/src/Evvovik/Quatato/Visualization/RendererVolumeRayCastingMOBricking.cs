/*
 * Renders a volume by ray casting over a list of MultiOrientedBrick objects, using a Direct3D 9
 * effect plus raw device, vertex, index, instance-buffer and vertex-declaration pointers;
 * bricksPerAxis is public, so outside code can read or set it. Around device resets the effect is
 * put into the lost state and then restored, and a null effect is skipped. Explicit disposal
 * unhooks the weak reset handlers from the static RenderEngineDX events, disposes and clears the
 * effect, drops the instance data and destroys the COM interfaces. Finalization only destroys the
 * COM interfaces, and both paths end in the base Dispose.
 */
using Evvovik.Quatato.Domain.Common;
using Evvovik.Quatato.Domain.Core;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Tools.CppCliLib;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Media3D;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Evvovik.Quatato.Visualization
{
	public partial class RendererVolumeRayCastingMOBricking : RendererVolumeRayCasting
	{
        private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererVolumeRayCastingMOBricking));

        /// <summary>
        /// Nothing is added to the base renderer's device-change handling.
        /// </summary>
        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        #region Public Accessors

        /// <summary> 
        /// It contains information about BRICKING and SLICING.                 
        /// </summary>
        public RenderModes3D RenderModes
        {
            get
            {
                return this.m_RenderModes;
            }
            set
            {
                this.m_RenderModes = value;
            }
        }

        #endregion Public Accessors

        #region Members

        private RenderModes3D m_RenderModes;


        #endregion

        #region Local Members

        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            if (m_Effect != null)
                m_Effect.OnLostDevice();
        }

        /// <summary>
        /// Counterpart of BeforeDeviceReset: OnResetDevice lets the effect recreate what
        /// OnLostDevice released, so the two calls must stay paired.
        /// </summary>
        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            if (m_Effect != null)
                m_Effect.OnResetDevice();
		}

        private enum RayCastingSteps
        {
            BeforeRayCasting = 0,
            AfterRayCasting = 1
        }

        #endregion
        #region "Destructor"

		/// <summary>
		/// Only the disposing branch touches managed objects such as the effect and the event
		/// handlers; the finalizer branch destroys only the native interfaces. In both branches,
		/// finally keeps the base cleanup running if the release step throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseManagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					DestroyCOMInterfaces();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
		private void ReleaseManagedResources()
		{
			// Unsubscribing with the stored wrapper instances lets the static events release this
			// renderer.
			RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)_onBeforeDeviceResetHandler;
			RenderEngineDX.OnAfterDeviceReset -= (EventHandler)_onAfterDeviceResetHandler;

			if (m_Effect != null) m_Effect.Dispose();

			m_Effect = null;
			// The instance array is simply dropped for the garbage collector; no native memory is
			// freed at this step.
			if (m_instanceData != null) m_instanceData = null;

			// The COM interfaces are destroyed last, after the effect has already been disposed.
			DestroyCOMInterfaces();
		}
		#endregion

		#region Miembros privados

		unsafe private IDirect3DDevice9* m_pDevice;

		unsafe private IDirect3DVertexBuffer9* m_vertexBuffer;
		unsafe private IDirect3DIndexBuffer9* m_indexBuffer;
		unsafe private IDirect3DVertexBuffer9* m_instanceBuffer;
		unsafe private IDirect3DVertexDeclaration9* m_vertexDeclaration;

		private float[] m_instanceData;

		private uint m_sizeGeom;
		private uint m_sizeInst;

		public uint bricksPerAxis;

		private RenderEngineDX m_engine;
		private SceneModelVolumeRayCasting _sceneModel;

		// store delegate references for correct cleanup of the weak references 
		private VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onBeforeDeviceResetHandler;
		private VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onAfterDeviceResetHandler;

		protected unsafe VolumeRayCastingMOBrickingTechnique* _currentTechnique = null;
		protected Effect m_Effect;
		private List<MultiOrientedBrick> Bricks;


		#endregion
	}
}
