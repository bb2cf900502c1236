/*
 * Holds a Direct3D 9 effect loaded from BCGIP.fx for a bitmap-backed scene model. Construction
 * stores the model, marks the texture state uninitialized and calls Create. Create subscribes weak
 * handlers to the engine's device-reset events, checks that the scene runs on a RenderEngineDX,
 * and loads the effect and its technique. The reset handlers pass lost and reset notifications to
 * the effect. Disposal unsubscribes them and releases the texture, the colour lookup texture and
 * the effect.
 */
using System;
using System.Runtime.ExceptionServices;
using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    internal partial class RendererBmp : Renderer<Scene>
    {
        protected Effect _effect;
        protected unsafe BCGIPTechnique* _currentTechnique;
        private ISceneModelOrientedImageFromBitmap _sceneModel;
        private TextureInitializationState _textureState;
        private Texture2D _texture;
        private Texture2D _colorLut;
        private VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onBeforeDeviceResetHandler;
        private VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onAfterDeviceResetHandler;
        public RendererBmp(PriorityInfo prio, Scene scene, ISceneModelOrientedImageFromBitmap sceneModel)
            : base(prio, scene)
        {
            // flag becomes true only if Create returns. On any exception the finally block runs
            // base.Dispose(true), which is the base class's version rather than this override, and
            // the exception keeps propagating.
            bool flag = false;
            try
            {
                _sceneModel = sceneModel;
                _textureState = TextureInitializationState.Uninitialized;
                Create();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The disposing path releases managed resources first and then the base. The finalizer
            // path runs only gct and then the base. The finally blocks make the base disposal run
            // even if the first step throws.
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
                return;
            }
            try
            {
                gct();
            }
            finally
            {
                base.Dispose(false);
            }
        }

        private void ReleaseManagedResources()
        {
            RenderEngineDX.OnBeforeDeviceReset -= _onBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= _onAfterDeviceResetHandler;

            // Each resource is read into a local, disposed if present, and its field is set to
            // null, so a later call skips those disposals.
            Texture2D texture2D = _texture;
            if (texture2D != null)
            {
                texture2D.Dispose();
            }
            _texture = null;
            texture2D = _colorLut;
            if (texture2D != null)
            {
                texture2D.Dispose();
            }
            _colorLut = null;
            Effect effect = _effect;
            if (effect != null)
            {
                effect.Dispose();
            }
            _effect = null;
            gct();
        }

        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        protected virtual unsafe void Create()
        {
            _onBeforeDeviceResetHandler = new VelnoLin.Infrastructure.Core.Weak.WeakEventHandler(BeforeDeviceReset);
            _onAfterDeviceResetHandler = new VelnoLin.Infrastructure.Core.Weak.WeakEventHandler(AfterDeviceReset);

            // The handlers are kept in fields so that the same instances are passed to the
            // unsubscribe calls in ReleaseManagedResources.
            RenderEngineDX.OnBeforeDeviceReset += _onBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset += _onAfterDeviceResetHandler;

            if (!(base.MyScene.RenderDevice.Engine is RenderEngineDX))
            {
                throw new Exception("RendererBmp requires a RenderEngineDX");
            }
            // The technique pointer stays null if the Effect constructor throws. Otherwise the
            // pointer from the new effect is cached here and also made the effect's current
            // technique.
            _currentTechnique = (BCGIPTechnique*)0;
            BCGIPTechnique* pTechnique;
            Effect effect2 = new Effect((IDirect3DDevice9*)RenderEngineDX.D3DDevice, "BCGIP.fx");
            _effect = effect2;
            pTechnique = effect2.euz();
            _currentTechnique = pTechnique;
            _effect.CurrentTechnique = (TechniqueBase*)pTechnique;
        }

        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            // The effect is copied to a local and null-checked because a reset can arrive while no
            // effect is held.
            Effect effect = _effect;
            if (effect != null)
            {
                effect.OnLostDevice();
            }
        }

        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            Effect effect = _effect;
            if (effect != null)
            {
                effect.OnResetDevice();
            }
        }
    }
}
