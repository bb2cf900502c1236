/*
 * Base for types derived from a VolumeScan: a protected constructor stores the source scan once,
 * and SourceVolume exposes it read-only afterwards.
 */
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Domain
{
    public class DerivedVolumesBase
    {
        private readonly VolumeScan m_SourceVolume;

        #region Accessors

        public VolumeScan SourceVolume => m_SourceVolume;

        #endregion

        #region Constructors

        protected DerivedVolumesBase(VolumeScan source)
        {
            m_SourceVolume = source;
        }

        #endregion
    }
}
