// Stand-in for the texture manager of part 123 (Evvovik.Quatato.Visualization.Native, decompiled
// C++/CLI over DirectX, not rebuilt here): the one registry of volume scans by id. No GPU textures,
// derived or rescaled volumes are made here, so removing a volume only drops (and, when asked,
// disposes) its scan.
using System;
using System.Collections.Generic;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization.DX
{
    public class TextureManager
    {
        private static readonly object s_instanceLock = new object();
        private static TextureManager s_instance;

        private readonly object m_lockObject = new object();
        // Held as IDisposable, so removing needs no type of the scan (and none of the WPF types it holds).
        private readonly Dictionary<Guid, IDisposable> m_VolumeScans = new Dictionary<Guid, IDisposable>();

        private TextureManager()
        {
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns the same one afterwards.
        /// </summary>
        public static TextureManager GetInstance()
        {
            lock (s_instanceLock)
            {
                return s_instance ?? (s_instance = new TextureManager());
            }
        }

        /// <summary>
        /// Registers a scan under its id; a scan already registered under the id is kept.
        /// </summary>
        public void AddVolumeScan(Guid volumeID, VolumeScan volumeScan)
        {
            lock (m_lockObject)
            {
                if (!m_VolumeScans.ContainsKey(volumeID))
                    m_VolumeScans.Add(volumeID, volumeScan);
            }
        }

        /// <summary>
        /// Drops the scan registered under the id, disposing it when <paramref name="deleteVolume"/> is set.
        /// </summary>
        public void RemoveVolume(Guid VolumeID, Boolean deleteVolume)
        {
            lock (m_lockObject)
            {
                IDisposable volumeScan;
                if (!m_VolumeScans.TryGetValue(VolumeID, out volumeScan))
                    return;
                m_VolumeScans.Remove(VolumeID);
                if (deleteVolume)
                    volumeScan?.Dispose();
            }
        }
    }
}
