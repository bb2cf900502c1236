/*
 * Holds the Direct3D 9 mesh and effect for a SceneModelSpline3D and reloads the mesh when the
 * model's spline changes. Weak handlers pass device-lost and device-reset notifications to the
 * effect. Disposal unsubscribes them and releases the mesh and the effect before the base.
 */
using System;
using System.Runtime.ExceptionServices;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
    public partial class RendererSpline3D : Renderer<Scene>
    {
        private WeakEventHandler m_OnBeforeDeviceResetHandler;
        private WeakEventHandler m_OnAfterDeviceResetHandler;
        private SceneModelSpline3D m_sceneModel;
        private Effect m_Effect;
        private unsafe XrayMouseTechnique* m_pCurrentTechnique;
        private unsafe IDirect3DDevice9* m_pDevice;
        private MeshDX m_mesh;

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The disposing path runs ReleaseManagedResources and then the base; the finalizer
            // path runs only gek and then the base. The finally blocks keep the base disposal
            // running if the first step throws.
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
                    gek();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        private void ReleaseManagedResources()
        {
            RenderEngineDX.OnBeforeDeviceReset -= m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= m_OnAfterDeviceResetHandler;

            MeshDX meshDX = m_mesh;
            if (meshDX != null)
            {
                meshDX.Dispose();
            }
            m_mesh = null;
            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.Dispose();
            }
            m_Effect = null;
            gek();
        }

        public void InvalidateSplineMesh()
        {
            MeshDXPosNormal mesh;
            // SceneModelSpline3D.UpdateSpline calls this after rebuilding SplineMesh. An existing
            // mesh is refilled in place from the model's current SplineMesh, and nothing happens
            // while no mesh is held.
            MeshDX meshDX = m_mesh;
            if (meshDX != null)
            {
                mesh = meshDX as MeshDXPosNormal;
                mesh.SetData(m_sceneModel.SplineMesh);
                m_mesh = mesh;
            }
        }
        private void BeforeDeviceReset(object sender, EventArgs args)
        {
            // The null check covers resets that arrive while no effect is held.
            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.OnLostDevice();
            }
        }

        private void AfterDeviceReset(object sender, EventArgs args)
        {
            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.OnResetDevice();
            }
        }
    }
}
