/*
 * Stores the Transformation given at construction and exposes it through a virtual read-only
 * property, so a subclass can override what it reports as current.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain;
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Domain
{
    public class BasicTransform : ITransformable
    {
        private Transformation m_CurrentTransform;

        public BasicTransform(Transformation transformation)
        {
            m_CurrentTransform = transformation;
        }

        #region Public accessors

        public virtual Transformation CurrentTransform => m_CurrentTransform;

        #endregion
    }
}
