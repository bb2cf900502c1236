/*
 * Renders a volume by ray casting over a list of Brick objects, using a Direct3D 9 effect and raw
 * device, vertex, index, instance-buffer and vertex-declaration pointers. The effect follows
 * device resets: BeforeDeviceReset calls OnLostDevice and AfterDeviceReset calls OnResetDevice,
 * and both skip a null effect. Explicit disposal unhooks the weak reset handlers from the static
 * RenderEngineDX events, disposes and clears the effect, drops the instance data and destroys the
 * COM interfaces. Finalization only destroys the COM interfaces, and both paths end in the base
 * Dispose.
 */
using Evvovik.Quatato.Domain.Common;
using Evvovik.Quatato.Domain.Core;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Tools.CppCliLib;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Media3D;
using System.Windows.Forms;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace Evvovik.Quatato.Visualization
{
	public partial class RendererVolumeRayCastingBricking : RendererVolumeRayCasting
	{
		private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererVolumeRayCastingBricking));

        public override void OnRenderDeviceChanged()
        {
            // Device changes need no handling here beyond what the base renderer does.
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

        /// <summary>
        /// Lets the effect drop device-bound state ahead of a reset. After ReleaseManagedResources
        /// the effect is null, so the call is skipped.
        /// </summary>
        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            if (m_Effect != null)
                m_Effect.OnLostDevice();
        }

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
		/// Managed objects are touched only when disposing is true, because during finalization
		/// they may already have been collected. The finally blocks make the base Dispose run even
		/// if the release step throws.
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
			// Without this, the static engine events would keep holding handlers for a disposed
			// renderer.
			RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)_onBeforeDeviceResetHandler;
			RenderEngineDX.OnAfterDeviceReset -= (EventHandler)_onAfterDeviceResetHandler;

			if (m_Effect != null) m_Effect.Dispose();

			// Leaving the field null makes any later reset callback do nothing.
			m_Effect = null;
			if (m_instanceData != null) m_instanceData = null;

			DestroyCOMInterfaces();
		}
		#endregion

		#region Miembros privados

		protected Effect m_Effect;
		
		/// <summary>
		/// Starts null; because it is an unmanaged pointer, the garbage collector does not track
		/// what it points to.
		/// </summary>
		protected unsafe VolumeRayCastingBrickingTechnique* _currentTechnique = null;

		unsafe private IDirect3DDevice9* m_pDevice;

		unsafe private IDirect3DVertexBuffer9* m_vertexBuffer;
		unsafe private IDirect3DIndexBuffer9* m_indexBuffer;
		unsafe private IDirect3DVertexBuffer9* m_instanceBuffer;
		unsafe private IDirect3DVertexDeclaration9* m_vertexDeclaration;

		private float[] m_instanceData;

		private uint m_sizeGeom;
		private uint m_sizeInst;

		private uint bricks;

		private RenderEngineDX m_engine;
		private SceneModelVolumeRayCasting _sceneModel;

		// store delegate references for correct cleanup of the weak references 
		private VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onBeforeDeviceResetHandler;
		private VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onAfterDeviceResetHandler;

		private List<Brick> Bricks;

		#endregion
	}
}
