/*
 * Caches, for one volume, at most one Texture3DDX per VolumeTextureType and owns those textures
 * until disposal. Each Set* method creates a texture in a fixed pixel format, fills it from slice
 * data and stores it under the given type. ContainsTexture and GetTexture read the cache, and
 * TextureManager.GetTexture checks the cache before it calls a Set* method.
 */
using Evvovik.Quatato.Domain;

using System;
using System.Collections.Generic;

using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.DX
{
    public partial class UniqueVolumeTextureMaps
        : IDisposable
    {
        #region Construction
        public UniqueVolumeTextureMaps()
        {
            m_VolumeTextures = new Dictionary<VolumeTextureType, Texture3DDX>();
        }
        #endregion Construction

        #region Public Methodes
        public bool ContainsTexture(VolumeTextureType volumeTextureType)
        {
            return m_VolumeTextures.ContainsKey(volumeTextureType);
        }
        /// <summary>
        /// Indexer lookup throws KeyNotFoundException for a type not yet built, so callers check
        /// ContainsTexture first.
        /// </summary>
        public Texture3DDX GetTexture(VolumeTextureType volumeTextureType)
        {
            Texture3DDX ret = m_VolumeTextures[volumeTextureType];

            return ret;
        }

        /// <summary>
        /// The key and the format are independent: the plain and the rescaled 16-bit types are both
        /// stored with GRAY16_SHORT format. Dictionary.Add throws ArgumentException if the type is
        /// already present.
        /// </summary>
        public Texture3DDX SetVolumeSliceShortTexture(VolumeTextureType volumeTextureType,
                                                      SliceImage3DUShortCli volume)
        {
            Texture3DDX ret = new Texture3DDX(TextureFormatType.GRAY16_SHORT);
            ret.SetData(volume);
            m_VolumeTextures.Add(volumeTextureType, ret);
            return ret;
        }

        public Texture3DDX SetVolumeSliceCharTexture(VolumeTextureType volumeTextureType,
                                                     SliceImage3DUCharCli volume)
        {
            Texture3DDX ret = new Texture3DDX(TextureFormatType.GRAY8_CHAR);
            ret.SetData(volume);
            m_VolumeTextures.Add(volumeTextureType, ret);
            return ret;
        }

        /// <summary>
        /// Fills one texture of the gradient format from the gray values together with their
        /// gradient volume.
        /// </summary>
        public Texture3DDX SetVolumeSliceGradientTexture(VolumeTextureType volumeTextureType,
                                                         SliceImage3DUCharCli volume, 
                                                         SliceImage3DUIntCli gradientVolume)
        {
            Texture3DDX ret = new Texture3DDX(TextureFormatType.GRAY8_CHAR_GRADIENT);
            ret.SetData(volume, gradientVolume);
            m_VolumeTextures.Add(volumeTextureType, ret);
            return ret;
        }
        #endregion Public Methodes
        #region Private fields
        private Dictionary<VolumeTextureType, Texture3DDX> m_VolumeTextures;
        #endregion Private fields

        #region Dispose Pattern
        /// <summary>
        /// The managed path disposes each stored texture and empties the map; the finalizer path
        /// leaves the textures alone. The map object itself is kept, so a later call finds it empty
        /// and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

                foreach (var item in m_VolumeTextures)
                {
                    Texture3DDX volTex = item.Value;

                    if (volTex != null)
                    {
                        volTex.Dispose();
                    }
                }

                m_VolumeTextures.Clear();

                IDisposable disposable = m_VolumeTextures as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        ~UniqueVolumeTextureMaps()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Call the Dispose-Routine that takes a parameter
            Dispose(true);
            // Ensure that the Finalize-Method for this instance is not called automatically
            GC.SuppressFinalize(this);
        }
        #endregion Dispose Pattern
    }
}
