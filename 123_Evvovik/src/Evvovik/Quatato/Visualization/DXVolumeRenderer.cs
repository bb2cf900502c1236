/*
 * Wraps a Direct3D 9 device pointer with an effect loaded from an .fx file, the volume technique
 * pointer taken from that effect, and a clip box kept in unmanaged memory. Both constructors store
 * the device, allocate the clip box, set 290 slices and then call Init, which creates the effect
 * on that device. Device loss and reset are forwarded to the effect. Dispose() disposes the effect
 * and then runs DisposeNative, while the finalizer runs only DisposeNative.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Evvovik.Quatato.Visualization
{
    public class DXVolumeRenderer : IDisposable
    {
        protected unsafe IDirect3DDevice9* m_pDevice;
        protected Effect m_Effect;

        protected unsafe ClipBox* m_pClipBox;

        protected int m_iNumSlices;
        protected bool m_useSmallTexture;

        protected unsafe DXVolumeTechnique* m_pTechnique;

        unsafe protected DXVolumeRenderer(IDirect3DDevice9* pDevice, String fxFile)
        {
            this.m_pDevice = pDevice;
            // AllocHGlobal returns uninitialized memory, so a default ClipBox is written into it
            // before any use.
            m_pClipBox = (ClipBox*)Marshal.AllocHGlobal(sizeof(ClipBox));
            *m_pClipBox = new ClipBox();
            // Default slice count, which SetNumberOfSlices can replace later.
            m_iNumSlices = 290;
            _disposed = false;
            Init(fxFile);
            // Keeps this object reachable until the constructor ends, so the finalizer cannot run
            // while its native pointers are still being set up.
            GC.KeepAlive(this);
        }

        unsafe public DXVolumeRenderer(IDirect3DDevice9* pDevice)
        {
            this.m_pDevice = pDevice;
            m_pClipBox = (ClipBox*)Marshal.AllocHGlobal(sizeof(ClipBox));
            *m_pClipBox = new ClipBox();
            m_iNumSlices = 290;
            m_useSmallTexture = false;
            _disposed = false;
            // Init must run after m_pDevice is assigned, because it creates the effect on that
            // device.
            Init("VolumeRendering.fx"); 
            GC.KeepAlive(this);
        }

        ~DXVolumeRenderer()
        {
            Dispose(false);
        }

        private bool _disposed = false;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // True only when called from Dispose(), where the managed Effect may still be touched;
            // the finalizer path does native cleanup only.
            if (disposing)
                DisposeUnmanaged();
            else
                DisposeNative();
        }
        private void DisposeUnmanaged()
        {
            _disposed = true;
            if(m_Effect != null) {
                m_Effect.Dispose();
            }
            m_Effect = null;
            DisposeNative();
        }

        public void SetNumberOfSlices(int iNumSlices)
        {
            m_iNumSlices = iNumSlices;
        }

        public void SetUseSmallTexture(bool useSmallTexture)
        {
            m_useSmallTexture = useSmallTexture;
        }

        unsafe public void SetupTechnique(ref Guid volumeID)
        {
            // Forwards to the technique pointer that Init took from the current effect.
            m_pTechnique->SetupTechnique(ref volumeID);
            GC.KeepAlive(this);
        }

        unsafe public VolumeRenderingTechniqueBase* GetTechnique()
        {
            // Hands the caller the same pointer this renderer holds, cast to the base technique
            // type.
            return (VolumeRenderingTechniqueBase*)m_pTechnique;
        }

        unsafe public void RemoveAllClipPlanes()
        {
            m_pClipBox->RemoveAllClipPlanes();
            GC.KeepAlive(this);
        }

        public virtual void OnLostDevice()
        {
            // DisposeUnmanaged sets m_Effect to null, so a device event after Dispose does nothing
            // here.
            if(m_Effect != null) {
                m_Effect.OnLostDevice();
            }
        }

        public virtual void OnResetDevice()
        {
            if(m_Effect != null) {
                m_Effect.OnResetDevice();
            }
        }

        unsafe protected void Init(String fxFile)
        {
            Effect effect = new Effect(m_pDevice, fxFile);
            m_Effect = effect;
            // The technique pointer is always taken from the effect just stored, so the two stay
            // paired.
            m_pTechnique = effect.GetDXVolumeTechnique();
        }

        public  void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is skipped to avoid running DisposeNative
            // a second time.
            GC.SuppressFinalize(this);
        }
    }
}
