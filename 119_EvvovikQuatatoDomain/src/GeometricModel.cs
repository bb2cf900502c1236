/*
 * Holds a data value with a render material and a transformation, both created by the constructor
 * so neither starts out null.
 */
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Domain
{
    public class GeometricModel<TData> : ITransformable
    {
        public TData Data { get; set; }

        private Transformation m_CurrentTransform;
        private RenderMaterial m_RenderMaterial;

        public RenderMaterial Material
        {
            get { return m_RenderMaterial; }
            set
            {
                m_RenderMaterial = value;
            }
        }

        public Transformation CurrentTransform
        {
            get { return m_CurrentTransform; }
            set
            {
                // Setting this does not replace the held Transformation. The value is wrapped in a
                // new BasicTransform and set as its parent, so the getter still returns the object
                // made in the constructor.
                m_CurrentTransform.Parent = new BasicTransform(value);
            }
        }

        public GeometricModel()
        {
            m_CurrentTransform = new Transformation();
            m_RenderMaterial = new RenderMaterial();
        }
    }
}
