/*
 * Holds four derived buffers for volume rendering, built on DerivedVolumesBase for one source
 * scan. There is an 8-bit gray volume and a gradient volume, each at a large and a small size. The
 * properties return the stored references, which may be null. TextureManager reads them to fill
 * textures, so the buffers are freed only when this object is disposed.
 */
using Evvovik.Quatato.Domain;

using System;

using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    public class DerivedVolumesVolumeRendering
        : DerivedVolumesBase, IDisposable
    {
        #region Private fields
        private SliceImage3DUCharCli m_GrayValuesLarge = null;
        private SliceImage3DUCharCli m_GrayValuesSmall = null;
        private SliceImage3DUIntCli m_GradientVolumeLarge = null;
        private SliceImage3DUIntCli m_GradientVolumeSmall = null;
        #endregion Private fields

        #region Constructor
        public DerivedVolumesVolumeRendering(VolumeScan source)
            : base(source)
        {
            m_GradientVolumeLarge = null;
            m_GradientVolumeSmall = null;
        }
        #endregion Constructor

        #region Public properties
        public SliceImage3DUCharCli GrayValuesLarge
        {
            get { return m_GrayValuesLarge; }
        }

        public SliceImage3DUCharCli GrayValuesSmall
        {
            get
            {
                return m_GrayValuesSmall;
            }
        }

        public SliceImage3DUIntCli GradientVolumeLarge
        {
            get
            {
                return m_GradientVolumeLarge;
            }
        }

        public SliceImage3DUIntCli GradientVolumeSmall
        {
            get
            {
                return m_GradientVolumeSmall;
            }
        }
        #endregion Public properties

        #region Private methods
        private void Delete_VolumeRendering()
        {
            Delete();
        }

        /// <summary>
        /// Disposes each non-null buffer and clears its field, so a repeated call, from Dispose or
        /// the finalizer, skips what was already freed.
        /// </summary>
        private void Delete()
        {
            if (m_GrayValuesLarge != null)
            {
                m_GrayValuesLarge.Dispose();
                m_GrayValuesLarge = null;
            }

            if (m_GrayValuesSmall != null)
            {
                m_GrayValuesSmall.Dispose();
                m_GrayValuesSmall = null;
            }

            if (m_GradientVolumeLarge != null)
            {
                m_GradientVolumeLarge.Dispose();
                m_GradientVolumeLarge = null;
            }

            if (m_GradientVolumeSmall != null)
            {
                m_GradientVolumeSmall.Dispose();
                m_GradientVolumeSmall = null;
            }
        }
        #endregion Private methods

        #region Dispose Pattern
        ~DerivedVolumesVolumeRendering()
        {
            Dispose(false);
        }

        /// <summary>
        /// Both branches end in Delete, since Delete_VolumeRendering only forwards to it; the
        /// buffers are released the same way from Dispose and from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Delete_VolumeRendering();
            }
            else
            {
                Delete();
            }
        }

        /// <summary>
        /// Overrides the base Dispose and seals it; SuppressFinalize after the release keeps the
        /// finalizer from running for this instance.
        /// </summary>
        public override sealed void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion Dispose Pattern
    }
}
