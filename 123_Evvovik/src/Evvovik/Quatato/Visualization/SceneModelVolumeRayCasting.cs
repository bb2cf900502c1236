/*
 * Base scene model for ray-cast volume rendering. It keeps the volume's ID, the visualization
 * settings and the rendering parameters that renderers read. It also ties one
 * RendererVolumeRayCasting to the scene's RendererGroup3DRayCasting. AddRenderer and
 * RemoveRenderer reject any other renderer type, and subclasses decide which renderer to create
 * when activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Visualization.DX;
using Evvovik.Quatato.Domain.Common;
using Evvovik.Quatato.Domain.Core;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization.CommonCs;
using Evvovik.Quatato.Utilities;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization
{
	public abstract class SceneModelVolumeRayCasting : SceneModel<Scene3DVolumetric>
	{																						 
		public SceneModelVolumeRayCasting( SceneModelConfig<Scene3DVolumetric> config, System.Guid VolumeID, VolumeRenderingVisSettings vrSettings ) : base ( config )
		{
			try 
			{
				// Boundary enhancement and the interacting flag are not set here, so they keep
				// their field defaults of 0 and false.
				m_volumeID = VolumeID;
				m_VRSettings = vrSettings;
				m_sliceCount = 250;

				m_renderPolygon = true;
				m_gradientShading = true;
				m_lightPositionXY = 180;
				m_silhouetteEnhancement = 0;
				m_lightIntensity = 375;
			}
			catch 
			{
				base.Dispose(true);
				throw;
			}	
		}
		

		#region Public Accessors
		
		public VolumeRenderingVisSettings VRSettings
		{
			get
			{
				return this.m_VRSettings;
			}
		}

		public System.Guid VolumeID
		{
			get
			{
				return this.m_volumeID;
			}
		}

		public int SliceCount
		{
			get
			{
				return this.m_sliceCount;
			}
			set
			{
				this.m_sliceCount = value;
			}
		}

		public int LightPositionXY
		{
			get
			{
				return this.m_lightPositionXY;
			}
			set
			{
				this.m_lightPositionXY = value;
			}
		}

		public int LightIntensity
		{
			get
			{
				return this.m_lightIntensity;
			}
			set
			{
				this.m_lightIntensity = value;
			}
		}
		public int SilhouetteEnhancement
		{
			get
			{
				return this.m_silhouetteEnhancement;
			}
			set
			{
				this.m_silhouetteEnhancement = value;
			}
		}

		public int BoundaryEnhancement
		{
			get
			{
				return this.m_boundaryEnhancement;
			}
			set
			{
				this.m_boundaryEnhancement = value;
			}
		}
		public bool GradientShading
		{
			// MarshalAs U1 makes this bool getter cross to native code as a single byte instead of
			// the default four-byte BOOL; the other two flag getters use the same attribute.
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				return this.m_gradientShading;
			}
			set
			{
				this.m_gradientShading = value;
			}
		}

		public bool IsInteracting
		{
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				return this.m_isInteracting;
			}
			set
			{
				this.m_isInteracting = value;
			}
		}

		public bool RenderPolygon
		{
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				return this.m_renderPolygon;
			}
			set
			{
				this.m_renderPolygon = value;
			}
		}

		public virtual OrientedRectangle RenderRectangle
		{
			get
			{
				return renderRectangle;
			}
			set
			{
				renderRectangle = value;
			}
		}

		#endregion


		
		#region SceneModelBase Overrides

		/// <summary>
		/// A null or differently typed renderer throws ArgumentException. The scene's renderer
		/// group must be a RendererGroup3DRayCasting, or the cast throws. Each call makes the added
		/// renderer the group's single ray-cast renderer, replacing any earlier one, while
		/// m_Renderers keeps all of them.
		/// </summary>
		protected internal override void AddRenderer( RendererBase r )
		{
			RendererVolumeRayCasting rvr = r as RendererVolumeRayCasting;
			
			if( rvr == null )
			{
				throw new ArgumentException( "r must be a RendererVolumeRayCasting" );
			}
			m_Renderers.Add( rvr );
			((RendererGroup3DRayCasting)Scene.RendererGroup).RayCastRenderer = rvr;
		}

		/// <summary>
		/// Disposes whatever renderer the group currently holds, which is the last one added and
		/// not necessarily r, and then clears the group's slot.
		/// </summary>
		protected internal override void RemoveRenderer( RendererBase r )
		{
			RendererVolumeRayCasting r1 = r as RendererVolumeRayCasting;

			if( r1 == null )
			{
				throw new ArgumentException( "r must be RendererVolumeRayCasting." );
			}
			m_Renderers.Remove( r1 );

			RendererGroup3DRayCasting rg = Scene.RendererGroup as RendererGroup3DRayCasting;
			
			RendererVolumeRayCasting ex = rg.RayCastRenderer;
			if( ex != null )
			{
				ex.Dispose();
			}
			
			rg.RayCastRenderer = null;
		}
		#endregion SceneModelBase Overrides

		#region Members

		/* because rectangles are immutable we can use the same instance and don't need to clone
		* the old rectangle see cloning an cloning level 
		*/
		private OrientedRectangle renderRectangle;

		private System.Guid m_volumeID;

		//Information passed in from Quatato and then passed via the render process to the pixel-shader
		VolumeRenderingVisSettings m_VRSettings;

		private int m_sliceCount;

		private int m_lightPositionXY;

		private int m_lightIntensity;

		private int m_silhouetteEnhancement;

		private int m_boundaryEnhancement;

		private bool m_gradientShading;

		private bool m_isInteracting;

		private bool m_renderPolygon;

		#endregion

	}
}
