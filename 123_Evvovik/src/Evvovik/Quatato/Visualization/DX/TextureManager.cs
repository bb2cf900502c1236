/*
 * Keeps one shared registry of volume scans and builds 3D textures from them on demand, keyed by
 * volume Guid. A caller registers a scan with AddVolumeScan, then asks TryGetVolumeTexture for a
 * texture type. That call looks up or creates the volume's UniqueVolumeTextureMaps and lets
 * GetTexture return a cached texture or build one. The source is the raw scan, a rescaled volume,
 * or DerivedVolumesVolumeRendering data that TryGetDerivedVolume computes on first demand. All
 * four dictionaries use the volume Guid as key, and m_lockObject serialises texture requests,
 * derived-volume creation, removal and disposal.
 */
using Evvovik.Quatato.Domain;

using System;
using System.Collections.Generic;

using log4net;

using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.DX
{
    public partial class TextureManager
        : IDisposable
    {
        #region Construction

        private TextureManager(TextureManager @object)
        {
        }

        /// <summary>
        /// Private, so the shared instance comes only from GetInstance; every dictionary starts
        /// empty and is keyed by the volume Guid that callers pass to AddVolumeScan and the texture
        /// requests.
        /// </summary>
        private TextureManager()
        {
            // m_lockObject guards registering, removing and disposing, as well as texture requests
            // and the creation of derived volumes, so RemoveVolume waits for ComputeVolumes to
            // finish.
            m_lockObject = new object();
            m_rescaledVolumeLock = new object();

            m_volumeTextureMaps = new Dictionary<Guid, UniqueVolumeTextureMaps>();
            m_VolumeScans = new Dictionary<Guid, VolumeScan>();
            m_DerivedVolumes = new Dictionary<Guid, DerivedVolumesVolumeRendering>();
            m_rescaledVolumes = new Dictionary<Guid, SliceImage3DUShortCli>();
        }

        private TextureManager op_Assign(TextureManager @object)
        {
            TextureManager result = null;
            using (var obj = new TextureManager())
            {
                result = obj;
                return result;
            }
        }
        #endregion Construction

        #region Dispose Pattern
        /// <summary>
        /// Finalizer path: Dispose(false) releases nothing here, because the dictionaries and their
        /// entries are only touched when disposing is true.
        /// </summary>
        ~TextureManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// With disposing true, takes m_lockObject so disposal cannot interleave with a texture
        /// request or a derived-volume computation. For each dictionary it then disposes every
        /// non-null value, empties the dictionary and sets the field to null. Texture maps go
        /// first, then derived volumes, scans and rescaled volumes. Each block checks for null, so
        /// a second call finds nothing left and returns without work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (m_lockObject)
                {
                    if (m_volumeTextureMaps != null)
                    {
                        foreach (var item in m_volumeTextureMaps)
                        {
                            UniqueVolumeTextureMaps textureMap = item.Value;
                            if (textureMap != null)
                            {
                                textureMap.Dispose();
                            }
                        }
                        m_volumeTextureMaps.Clear();
                        IDisposable disposable = m_volumeTextureMaps as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                        m_volumeTextureMaps = null;
                    }
                    if (m_DerivedVolumes != null)
                    {
                        foreach (var item in m_DerivedVolumes)
                        {
                            DerivedVolumesVolumeRendering derivedVol = item.Value;
                            if (derivedVol != null)
                            {
                                derivedVol.Dispose();
                            }
                        }
                        m_DerivedVolumes.Clear();
                        IDisposable disposable = m_DerivedVolumes as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                        m_DerivedVolumes = null;
                    }
                    // Scans are disposed here unconditionally, unlike RemoveVolume called with
                    // deleteVolume false, which only unregisters them.
                    if (m_VolumeScans != null)
                    {
                        foreach (var item in m_VolumeScans)
                        {
                            VolumeScan volume = item.Value;
                            if (volume != null)
                            {
                                volume.Dispose();
                            }
                        }
                        m_VolumeScans.Clear();
                        IDisposable disposable = m_VolumeScans as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                        m_VolumeScans = null;
                    }
                    if (m_rescaledVolumes != null)
                    {
                        foreach (var item in m_rescaledVolumes)
                        {
                            SliceImage3DUShortCli slices = item.Value;
                            if (slices != null)
                            {
                                slices.Dispose();
                            }
                        }
                        m_rescaledVolumes.Clear();
                        IDisposable disposable = m_rescaledVolumes as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                        m_rescaledVolumes = null;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the managed release under the lock, then SuppressFinalize keeps the finalizer from
        /// running for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose Pattern

        #region Private Methods
        /// <summary>
        /// Returns the texture of the given type from textureMap, building and caching it on first
        /// request. Expects to run under m_lockObject with volumeID present in m_VolumeScans, as
        /// TryGetVolumeTexture ensures; the raw 16-bit branch indexes m_VolumeScans directly and
        /// would throw KeyNotFoundException otherwise. Returns null, with a warning, when the
        /// needed source is unavailable or no branch builds the type.
        /// </summary>
        private Texture3DDX GetTexture(UniqueVolumeTextureMaps textureMap, ref Guid volumeID, VolumeTextureType volumeTextureType)
        {
            Texture3DDX resultTexture = null;

            // Cache hit. The Set* calls below use Dictionary.Add, so building a type already in
            // the map would throw; this check keeps each type built at most once per volume.
            if (textureMap.ContainsTexture(volumeTextureType))
            {
                resultTexture = textureMap.GetTexture(volumeTextureType);
            }
            else
            {
                if (volumeTextureType == VolumeTextureType.GRAY16_SHORT_3DTEXTURE)
                {
                    // The raw scan is fetched from its supplier at the moment the texture is first
                    // built.
                    SliceImage3DUShortCli volumeScan = m_VolumeScans[volumeID].VolumeSupplier.GetVolume();
                    resultTexture = textureMap.SetVolumeSliceShortTexture(VolumeTextureType.GRAY16_SHORT_3DTEXTURE,
                                                                          volumeScan);
                }
                else if (volumeTextureType == VolumeTextureType.GRAY16_SHORT_RESCALED_3DTEXTURE)
                {
                    Boolean gotValue = false;
                    // gotValue stays false when no rescaled volume is available, which leaves the
                    // result null.
                    SliceImage3DUShortCli volume = TryGetRescaledVolume(ref volumeID, ref gotValue);
                    if (gotValue)
                    {
                        resultTexture = textureMap.SetVolumeSliceShortTexture(VolumeTextureType.GRAY16_SHORT_RESCALED_3DTEXTURE,
                                                                              volume);
                    }
                }
                else
                {
                    Boolean gotValue = false;
                    // May take m_lockObject again while GetTexture already holds it through
                    // TryGetVolumeTexture; Monitor locks are re-entrant, so the same thread does
                    // not block. The first request for any 8-bit type on a volume computes its
                    // derived volumes here.
                    DerivedVolumesVolumeRendering derivedVol = TryGetDerivedVolume(ref volumeID, ref gotValue);
                    if (gotValue)
                    {
                        switch (volumeTextureType)
                        {
                            // Larger
                            case VolumeTextureType.GRAY8_CHAR_3DTEXTURE:
                                SliceImage3DUCharCli volumeScan = derivedVol.GrayValuesLarge;
                                resultTexture = textureMap.SetVolumeSliceCharTexture(VolumeTextureType.GRAY8_CHAR_3DTEXTURE,
                                                                                    volumeScan);
                                break;

                            // Smaller
                            case VolumeTextureType.GRAY8_CHAR_SMALL_3DTEXTURE:
                                SliceImage3DUCharCli volumeUCharScanSmall = derivedVol.GrayValuesSmall;
                                // The small buffer can be absent; then no texture is built,
                                // resultTexture stays null and the warning at the end is logged.
                                if (volumeUCharScanSmall != null)
                                {
                                    resultTexture = textureMap.SetVolumeSliceCharTexture(VolumeTextureType.GRAY8_CHAR_SMALL_3DTEXTURE,
                                                                                        volumeUCharScanSmall);
                                }
                                break;

                            case VolumeTextureType.GRAY16_SHORT_3DTEXTURE:
                                break;

                            case VolumeTextureType.GRAY16_SHORT_RESCALED_3DTEXTURE:
                                break;

                            // Larger
                            case VolumeTextureType.GRAY8_CHAR_GRADIENT_3DTEXTURE:

                                SliceImage3DUCharCli volumeUCharScan = derivedVol.GrayValuesLarge;
                                SliceImage3DUIntCli volumeUIntScan = derivedVol.GradientVolumeLarge;
                                resultTexture = textureMap.SetVolumeSliceGradientTexture(VolumeTextureType.GRAY8_CHAR_GRADIENT_3DTEXTURE,
                                                                                         volumeUCharScan,
                                                                                         volumeUIntScan);
                                break;

                            // Smaller
                            case VolumeTextureType.GRAY8_CHAR_GRADIENT_SMALL_3DTEXTURE:
                                SliceImage3DUCharCli volumeUCharScanSmallScale = derivedVol.GrayValuesSmall;
                                // Whether the small gradient pair is built is decided by the small
                                // gray buffer alone.
                                if (volumeUCharScanSmallScale != null)
                                {
                                    SliceImage3DUIntCli volumeUIntScanSmallScale = derivedVol.GradientVolumeSmall;
                                    resultTexture = textureMap.SetVolumeSliceGradientTexture(VolumeTextureType.GRAY8_CHAR_GRADIENT_SMALL_3DTEXTURE,
                                                                                            volumeUCharScanSmallScale,
                                                                                            volumeUIntScanSmallScale);
                                }
                                break;

                            case VolumeTextureType.GRAY8_CHAR_BRICKING_3DTEXTURE:
                                SliceImage3DUCharCli volumeUCharScanBricks = derivedVol.GrayValuesLarge;
                                SliceImage3DUIntCli volumeUIntScanBricks = derivedVol.GradientVolumeLarge;
                                // Bricked texture built from the large gray and gradient buffers,
                                // with PresentationConfiguration.BrickCount passed through.
                                resultTexture = textureMap.SetVolumeBrickingTexture(VolumeTextureType.GRAY8_CHAR_BRICKING_3DTEXTURE,
                                                                                    volumeUCharScanBricks,
                                                                                    volumeUIntScanBricks,
                                                                                    PresentationConfiguration.BrickCount);
                                break;
                            case VolumeTextureType.GRAY8_CHAR_MOBRICKING_3DTEXTURE:
                                SliceImage3DUCharCli volumeUCharScanMOBricks = derivedVol.GrayValuesLarge;
                                SliceImage3DUIntCli volumeUIntScanMOBricks = derivedVol.GradientVolumeLarge;
                                // Same sources as the bricking case, parameterised instead by
                                // bricks per axis and the configured slice orientations.
                                resultTexture = textureMap.SetVolumeMOBrickingTexture(VolumeTextureType.GRAY8_CHAR_MOBRICKING_3DTEXTURE,
                                                                                      volumeUCharScanMOBricks,
                                                                                      volumeUIntScanMOBricks,
                                                                                      PresentationConfiguration.BricksPerAxis,
                                                                                      PresentationConfiguration.SliceOrientations);
                                break;
                            // Types without a branch leave resultTexture null.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // TryGetDerivedVolume reports false only when no scan is registered for
                        // the ID.
                        s_Logger.Warn("[TextureManager] GetTexture: Derived Vol is not available!");
                    }
                }
            }

            // One warning covers every path that ends without a texture; the caller receives null.
            if (resultTexture == null)
            {
                s_Logger.Warn("[TextureManager] GetTexture: texture could not be created! Missing volume?");
            }

            return resultTexture;
        }
        #endregion Private Methods

        #region Private Fields
        // Use GetInstance() instead.
        private static TextureManager m_textureManagerInstance = null;

        /// <summary>
        /// Guards registering, derived-volume creation, texture requests, removal and disposal; the
        /// same thread takes it again when GetTexture calls TryGetDerivedVolume.
        /// </summary>
        private Object m_lockObject = null;
        /// <summary>
        /// Kept apart from m_lockObject, so holding m_lockObject does not exclude code that locks
        /// only this object.
        /// </summary>
        private Object m_rescaledVolumeLock = null;

        /// <summary>
        /// Per volume, the textures already built, indexed further by VolumeTextureType inside
        /// UniqueVolumeTextureMaps.
        /// </summary>
        private Dictionary<Guid, UniqueVolumeTextureMaps> m_volumeTextureMaps = null;
        /// <summary>
        /// Registered source scans; a volume counts as known to this manager only while it has an
        /// entry here.
        /// </summary>
        private Dictionary<Guid, VolumeScan> m_VolumeScans = null;
        /// <summary>
        /// Derived gray and gradient buffers, created once per volume by TryGetDerivedVolume and
        /// reused by later texture requests.
        /// </summary>
        private Dictionary<Guid, DerivedVolumesVolumeRendering> m_DerivedVolumes = null;
        /// <summary>
        /// Rescaled 16-bit volumes per volume ID; RemoveVolume and Dispose dispose them with the
        /// other entries.
        /// </summary>
        private Dictionary<Guid, SliceImage3DUShortCli> m_rescaledVolumes = null;
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(TextureManager));
        #endregion Private Fields

        #region Public Methods
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static TextureManager GetInstance()
        {
            if (m_textureManagerInstance == null)
            {
                m_textureManagerInstance = new TextureManager();
            }

            return m_textureManagerInstance;
        }

        /// <summary>
        /// True from AddVolumeScan until RemoveVolume for that ID; it says nothing about cached
        /// textures or derived data, and it reads the dictionary without taking the lock.
        /// </summary>
        public Boolean ContainsVolume(Guid volumeIDScan)
        {
            return m_VolumeScans.ContainsKey(volumeIDScan);
        }

        /// <summary>
        /// First registration wins: a second call with the same ID leaves the stored scan in place,
        /// and the passed scan is neither stored nor disposed.
        /// </summary>
        public void AddVolumeScan(Guid volumeID, VolumeScan volumeScan)
        {
            // The unlocked pre-check skips the lock in the common case where the ID is already
            // present.
            if (m_VolumeScans.ContainsKey(volumeID) == false)
            {
                lock (m_lockObject)
                {
                    // but here it is necessary because two objects could try to add a volume at the same time
                    if (m_VolumeScans.ContainsKey(volumeID) == false)
                    {
                        m_VolumeScans.Add(volumeID, volumeScan);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown ID, because TryGetValue leaves the out value at its default.
        /// </summary>
        public VolumeScan GetVolumeScan(Guid volumeID)
        {
            VolumeScan resultValue = null;
            m_VolumeScans.TryGetValue(volumeID, out resultValue);

            return resultValue;
        }

        /// <summary>
        /// Entry point for renderers. Under m_lockObject it checks that a scan is registered, gets
        /// or creates the volume's texture map and delegates to GetTexture. validValue is only ever
        /// set to true here, so callers must pass it in as false to detect failure; the return
        /// value is null in the same cases.
        /// </summary>
        public Texture3DDX TryGetVolumeTexture(ref Guid volumeID,
                                               VolumeTextureType volumeTextureType,
                                               ref Boolean validValue)
        {
            Texture3DDX resultTexture = null;

            lock (m_lockObject)
            {
            if (m_VolumeScans.ContainsKey(volumeID))
            {
                // if a volume is destroyed, its associated entry must be removed from m_volumeTextureMaps !!!
                if (m_volumeTextureMaps.ContainsKey(volumeID))
                {
                    UniqueVolumeTextureMaps textureMap = m_volumeTextureMaps[volumeID];
                    resultTexture = GetTexture(textureMap, ref volumeID, volumeTextureType);
                    if (resultTexture != null)
                    {
                        validValue = true;
                    }
                    else
                    {
                        s_Logger.Warn("[TextureManager.TryGetVolumeTexture] resultTexture is null!");
                    }
                }
                else
                {
                    // A fresh map is stored only once it holds a texture; if building fails the
                    // empty map is dropped and the next request starts over.
                    UniqueVolumeTextureMaps textureMap = new UniqueVolumeTextureMaps();
                    resultTexture = GetTexture(textureMap, ref volumeID, volumeTextureType);
                    if (resultTexture != null)
                    {
                        m_volumeTextureMaps.Add(volumeID, textureMap);
                        validValue = true;
                    }
                    else
                    {
                        s_Logger.Warn("[TextureManager.TryGetVolumeTexture] resultTexture is null!");
                    }
                }
            }
            else
            {
                s_Logger.Warn("[TextureManager] Tried to create a Texture without the necessary Volume data!");
            }
            }

            return resultTexture;
        }

        /// <summary>
        /// Returns the cached derived volumes for volumeID, or computes them from the registered
        /// scan and caches them. The unlocked check serves the cached case. The re-check under
        /// m_lockObject stops two callers from both computing and then the second failing on
        /// Dictionary.Add with the same key. validValue becomes true on success and is set to false
        /// only when no scan is registered.
        /// </summary>
        public DerivedVolumesVolumeRendering TryGetDerivedVolume(ref Guid volumeID,
                                                                ref Boolean validValue)
        {
            DerivedVolumesVolumeRendering ret = null;

            if (m_DerivedVolumes.ContainsKey(volumeID))
            {
                ret = m_DerivedVolumes[volumeID];
                validValue = true;
            }
            else
            {
                lock (m_lockObject)
                {
                    if (m_DerivedVolumes.ContainsKey(volumeID))
                    {
                        ret = m_DerivedVolumes[volumeID];
                        validValue = true;
                    }
                    else
                    {
                        VolumeScan volumeScan = GetVolumeScan(volumeID);
                        if (volumeScan != null)
                        {
                            // Compute derived data for VolumeRendering
                            ret = new DerivedVolumesVolumeRendering(volumeScan);
                            // Runs while the lock is held, so other texture requests and removals
                            // wait until it ends; the result is cached only after it completes.
                            ret.ComputeVolumes();

                            m_DerivedVolumes.Add(volumeID, ret);
                            validValue = true;
                        }
                        else
                        {
                            validValue = false;
                            s_Logger.Warn("[TextureManager.TryGetDerivedVolume] Volume Scan not found!");
                        }
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Drops every entry for VolumeID, disposing the texture map, derived volumes and rescaled
        /// volume. The scan itself is disposed only when deleteVolume is true; with false it is
        /// just unregistered and stays usable by others who hold it. An unknown ID, or a call after
        /// Dispose has set the fields to null, does nothing.
        /// </summary>
        public void RemoveVolume(Guid VolumeID, Boolean deleteVolume)
        {
            lock (m_lockObject)
            {
                if (m_volumeTextureMaps != null)
                {
                    if (m_volumeTextureMaps.ContainsKey(VolumeID))
                    {
                        UniqueVolumeTextureMaps textureMap = m_volumeTextureMaps[VolumeID];
                        if (textureMap != null)
                        {
                            textureMap.Dispose();
                        }
                        m_volumeTextureMaps.Remove(VolumeID);
                    }
                }

                if (m_VolumeScans != null)
                {
                    if (m_VolumeScans.ContainsKey(VolumeID))
                    {
                        VolumeScan volumeScan = m_VolumeScans[VolumeID];
                        if (deleteVolume)
                        {
                            if (volumeScan != null)
                            {
                                volumeScan.Dispose();
                            }
                        }
                        m_VolumeScans.Remove(VolumeID);
                    }
                }

                if (m_DerivedVolumes != null)
                {
                    if (m_DerivedVolumes.ContainsKey(VolumeID))
                    {
                        DerivedVolumesVolumeRendering derivedVol = m_DerivedVolumes[VolumeID];
                        if (derivedVol != null)
                        {
                            derivedVol.Dispose();
                        }
                        m_DerivedVolumes.Remove(VolumeID);
                    }
                }

                if (m_rescaledVolumes != null)
                {
                    if (m_rescaledVolumes.ContainsKey(VolumeID))
                    {
                        SliceImage3DUShortCli slices = m_rescaledVolumes[VolumeID];
                        if (slices != null)
                        {
                            slices.Dispose();
                        }
                        m_rescaledVolumes.Remove(VolumeID);
                    }
                }
            }
        }
        #endregion Public Methods
    }
}
