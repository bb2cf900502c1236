/*
 * Renders a parallel projection of a volume offscreen with a Direct3D 9 effect loaded from
 * ParallelRaySampler.fxo, and exposes the image through Result. The constructor requires a
 * RenderEngineDX and caches the raw device pointer before calling Create. Create subscribes weak
 * device-reset handlers, loads the effect and its technique, and passes the scene model's volume
 * id to Module1.dvv together with the technique. The reset handlers pass lost and reset
 * notifications to the effect. Disposal unsubscribes them and disposes the effect.
 */
using System;
using System.Runtime.ExceptionServices;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
    internal partial class RendererParallelProjectionOffscreen : Renderer<Scene2D>
    {
        private Image2DUShortCli m_result;
        private RenderEngineDX m_engine;
        protected Effect m_Effect;
        protected unsafe ParallelProjectionTechnique* m_currentTechnique;
        private SceneModelParallelProjectionOffscreen m_sceneModel;
        private unsafe IDirect3DDevice9* m_pDevice;
        private WeakEventHandler _onBeforeDeviceResetHandler;
        private WeakEventHandler _onAfterDeviceResetHandler;
        private Guid m_renderTargetGuid;

        public unsafe RendererParallelProjectionOffscreen(PriorityInfo prio, Scene2D scene, SceneModelParallelProjectionOffscreen sceneModel)
            : base(prio, scene)
        {
            bool flag = false;
            try
            {
                // The engine check runs first, so a missing RenderEngineDX throws
                // InvalidOperationException before anything is created. The device pointer must be
                // set before Create because Create builds the effect from it.
                RenderEngineDX engine = scene.RenderDevice.Engine as RenderEngineDX;
                m_engine = engine;
                if (engine == null)
                {
                    throw new InvalidOperationException("RendererParallelProjectionOffscreen requires a RenderEngineDX");
                }
                m_pDevice = (IDirect3DDevice9*)RenderEngineDX.D3DDevice;

                m_sceneModel = sceneModel;
                Create();
                flag = true;
            }
            finally
            {
                // On any failure the base class's Dispose(true) runs directly, not this override,
                // and the exception propagates.
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The disposing path unsubscribes the handlers and releases the effect, then disposes
            // the base. The finalizer path runs only gdw and the base; gdw also runs at the end of
            // ReleaseManagedResources.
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
                    gdw();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        private void ReleaseManagedResources()
        {
            RenderEngineDX.OnBeforeDeviceReset -= _onBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= _onAfterDeviceResetHandler;

            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.Dispose();
            }
            m_Effect = null;
            gdw();
        }

        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        public Image2DUShortCli Result
        {
            get { return m_result; }
        }

        protected unsafe virtual void Create()
        {
            _onBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
            _onAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
            RenderEngineDX.OnBeforeDeviceReset += _onBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset += _onAfterDeviceResetHandler;

            // The field is cleared before loading, so it stays null if the Effect constructor
            // throws. Otherwise the same technique is cached here and made the effect's current
            // technique.
            m_currentTechnique = (ParallelProjectionTechnique*)0;
            ParallelProjectionTechnique* pTechnique;
            Effect effect = new Effect(m_pDevice, "ParallelRaySampler.fxo");
            m_Effect = effect;
            pTechnique = effect.eva();
            m_currentTechnique = pTechnique;
            m_Effect.CurrentTechnique = (TechniqueBase*)pTechnique;

            // VolumeID is copied into a local because dvv takes it by ref.
            Guid volumeId = m_sceneModel.VolumeID;
            Module1.dvv(m_currentTechnique, ref volumeId);
        }

        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            // The null check covers a reset that arrives while no effect is held.
            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.OnLostDevice();
            }
        }

        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.OnResetDevice();
            }
        }
    }
}
