/*
 * Abstract base for ray-casting volume renderers over a Scene3D; its constructor attaches a new
 * RenderModes3D, and the RenderModes property lets callers read or replace it.
 */
using Evvovik.Quatato.Domain.Common;
using Evvovik.Quatato.Domain.Core;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Windows.Forms;


namespace Evvovik.Quatato.Visualization
{
	public abstract class RendererVolumeRayCasting : Renderer<Scene3D>
	{
		public RendererVolumeRayCasting(PriorityInfo prio, Scene3D scene) : base(prio, scene)
		{
			try 
			{
				RenderModes = new RenderModes3D();
			}
			catch 
			{
				// If creating the render modes fails, the base renderer is disposed before the
				// original exception is rethrown unchanged.
				base.Dispose(true);
				throw;
			}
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
	}
}
