/*
 * Provides a renderer that runs a post-processing effect on a Direct3D 9 device. The constructor
 * requires the scene's engine to be a RenderEngineDX and reads the static device pointer from it.
 * It then calls Create, which subscribes weak handlers to the engine's static device-reset events
 * and loads "PostProcessing.fxo", making its post-processing technique current. The handlers
 * forward lost/reset notifications to the effect, so it follows device resets. Managed disposal
 * unsubscribes the handlers and disposes the effect, and both dispose paths call ReleaseNative
 * before the base disposal.
 */
using System;



using System.Windows.Forms;

using VelnoLin.Infrastructure.Core.Weak;


namespace Evvovik.Quatato.Visualization
{
	/// <summary>
	/// Renderer applying a post-processing effect.
	/// </summary>
	public partial class RendererPostProcessing : Renderer<Evvovik.Quatato.Visualization.Scene3D>
	{
		/// <summary>
		/// Created in Create and set to null after managed release, so the reset handlers check it
		/// for null.
		/// </summary>
		protected Evvovik.Quatato.Visualization.Effect _effect;

		/// <summary>
		/// Taken from _effect in Create and installed as the effect's current technique; it is null
		/// until the Effect has been built.
		/// </summary>
		protected unsafe Evvovik.Quatato.Visualization.PostProcessingTechnique* _currentTechnique;

		private unsafe global::IDirect3DDevice9* m_pDevice;

		private Evvovik.Quatato.Visualization.DX.RenderEngineDX m_engine;

		/// <summary>
		/// Kept so that ReleaseManaged removes the same handler instances that Create added to the
		/// static events.
		/// </summary>
		private WeakEventHandler _onBeforeDeviceResetHandler;

		private WeakEventHandler _onAfterDeviceResetHandler;

		private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererPostProcessing));

		public unsafe RendererPostProcessing(Evvovik.Quatato.Visualization.PriorityInfo prio, Evvovik.Quatato.Visualization.Scene3D scene) : base(prio, scene)
		{
			// Stays false if any step throws, so the finally block disposes the base renderer
			// instead of leaving a half-built object.
			bool flag = false;
			try
			{
				Evvovik.Quatato.Visualization.DX.RenderEngineDX obj_m_engine = ((base.MyScene.RenderDevice.Engine as Evvovik.Quatato.Visualization.DX.RenderEngineDX));
				m_engine = obj_m_engine;
				if ((obj_m_engine == null))
				{
					throw new InvalidOperationException("RendererPostProcessing requires a RenderEngineDX");
				}

				// The device pointer comes from the static RenderEngineDX.D3DDevice, not from the
				// engine instance checked above.
				m_pDevice = ((global::IDirect3DDevice9*) Evvovik.Quatato.Visualization.DX.RenderEngineDX.D3DDevice);
				s_Logger.Info("RendererPostProcessing: Scene zoom = " + base.MyScene.ZoomFactor);

				// Create runs last because the Effect constructor needs m_pDevice.
				this.Create();
				flag = true;
			}
			finally
			{
				if ((!flag))
				{
					base.Dispose(true);
				}
			}
		}

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// The finalizer path releases only native resources, because managed objects such as
			// the effect may already be collected.
			if (!disposing)
			{
				try
				{
					ReleaseNative();
				}
				finally
				{
					base.Dispose(false);
				}
			}
			else
			{
				try
				{
					ReleaseManaged();
				}
				finally
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseManaged()
		{
			// The reset events are static and outlive this renderer, so the handlers are removed
			// before the effect is disposed.
			Evvovik.Quatato.Visualization.DX.RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)this._onBeforeDeviceResetHandler;

			Evvovik.Quatato.Visualization.DX.RenderEngineDX.OnAfterDeviceReset -= (EventHandler)this._onAfterDeviceResetHandler;
			Evvovik.Quatato.Visualization.Effect effect = _effect;
			if (effect != null)
			{
				((IDisposable)effect).Dispose();
				_effect = null;
			}
			ReleaseNative();
		}

		public override void OnRenderDeviceChanged()
		{
			base.OnRenderDeviceChanged();
		}

		protected virtual unsafe void Create()
		{
			_onBeforeDeviceResetHandler = new WeakEventHandler(this.BeforeDeviceReset);


			_onAfterDeviceResetHandler = new  WeakEventHandler(this.AfterDeviceReset);


			Evvovik.Quatato.Visualization.DX.RenderEngineDX.OnBeforeDeviceReset += (EventHandler)this._onBeforeDeviceResetHandler;



			Evvovik.Quatato.Visualization.DX.RenderEngineDX.OnAfterDeviceReset += (EventHandler)this._onAfterDeviceResetHandler;
			if (!(base.MyScene.RenderDevice.Engine is Evvovik.Quatato.Visualization.DX.RenderEngineDX))
			{
				throw new Exception("RendererPostProcessing requires a RenderEngineDX");
			}
			// Cleared first so the technique stays null if the Effect constructor throws.
			_currentTechnique = null;
			Evvovik.Quatato.Visualization.Effect value = new Evvovik.Quatato.Visualization.Effect(m_pDevice, "PostProcessing.fxo");
			_effect = value;
			Evvovik.Quatato.Visualization.PostProcessingTechnique* technique = (value.GetPostProcessingTechnique());
			_currentTechnique = technique;

			_effect.CurrentTechnique = ((Evvovik.Quatato.Visualization.TechniqueBase*) technique);
		}

		/// <summary>
		/// Before a device reset the effect releases its device-dependent resources, and
		/// AfterDeviceReset has it recreate them.
		/// </summary>
		protected void BeforeDeviceReset(object sender, EventArgs args)
		{
			Evvovik.Quatato.Visualization.Effect effect = _effect;
			if (effect != null)
			{
				effect.OnLostDevice();
			}
		}

		protected void AfterDeviceReset(object sender, EventArgs args)
		{
			Evvovik.Quatato.Visualization.Effect effect = _effect;
			if (effect != null)
			{
				effect.OnResetDevice();
			}
		}
	}
}
