/*
 * Holds one set of 3D render settings as plain read/write properties with no checks: blending,
 * face culling, depth testing, and whether output goes to the colour buffer or a geometry buffer.
 * The constructor calls SetDefaults, so every new instance starts in opaque, depth-tested,
 * depth-writing mode. SetDefaults can be called again later to return an instance to that state.
 * The nested enums supply the values, and each one is numbered from 1.
 */
namespace Evvovik.Quatato.Visualization
{
    public class RenderModes3D
    {
        private bool alphaBlendEnable;
        private bool colorBufferEnable;
        private bool renderToGeometryBuffer;
        private Cull cullMode;
        private BlendFunc dstBlend;
        private BlendFunc srcBlend;
        private bool zEnable;
        private CompareFunc zFunc;
        private bool zWriteEnable;

        public RenderModes3D()
        {
            SetDefaults();
        }

        public bool AlphaBlendEnable
        {
            get { return alphaBlendEnable; }
            set { alphaBlendEnable = value; }
        }

        public bool ColorBufferEnable
        {
            get { return colorBufferEnable; }
            set { colorBufferEnable = value; }
        }

        public bool RenderToGeometryBuffer
        {
            get { return renderToGeometryBuffer; }
            set { renderToGeometryBuffer = value; }
        }

        public Cull CullMode
        {
            get { return cullMode; }
            set { cullMode = value; }
        }

        public BlendFunc DstBlend
        {
            get { return dstBlend; }
            set { dstBlend = value; }
        }

        public BlendFunc SrcBlend
        {
            get { return srcBlend; }
            set { srcBlend = value; }
        }

        public bool ZEnable
        {
            get { return zEnable; }
            set { zEnable = value; }
        }

        public CompareFunc ZFunc
        {
            get { return zFunc; }
            set { zFunc = value; }
        }

        public bool ZWriteEnable
        {
            get { return zWriteEnable; }
            set { zWriteEnable = value; }
        }

        /// <summary>
        /// SrcBlend One with DstBlend Zero passes the source colour through unchanged, which agrees
        /// with AlphaBlendEnable being false. LessEqual still lets a fragment draw when its depth
        /// equals the stored depth. Cw culls clockwise-wound faces.
        /// </summary>
        public void SetDefaults()
        {
            ZWriteEnable = true;
            RenderToGeometryBuffer = false;
            AlphaBlendEnable = false;
            ColorBufferEnable = true;
            CullMode = Cull.Cw;
            ZEnable = true;
            SrcBlend = BlendFunc.One;
            DstBlend = BlendFunc.Zero;
            ZFunc = CompareFunc.LessEqual;
        }

        /// <summary>
        /// Because the members start at 1, default(BlendFunc), which is 0, matches no named member;
        /// the same holds for CompareFunc and Cull.
        /// </summary>
        public enum BlendFunc
        {
            Zero = 1,
            One = 2,
            SrcColor = 3,
            InvSrcColor = 4,
            SrcAlpha = 5,
            InvSrcAlpha = 6,
            DestAlpha = 7,
            InvDestAlpha = 8,
            DestColor = 9,
            InvDestColor = 10,
            SrcAlphaSat = 11,
            BothSrcAlpha = 12,
            BothInvSrcAlpha = 13,
            BlendFactor = 14,
            InvBlendFactor = 15,
            SrcColor2 = 16,
            InvSrcColor2 = 17,
        }

        public enum CompareFunc
        {
            Never = 1,
            Less = 2,
            Equal = 3,
            LessEqual = 4,
            Greater = 5,
            NotEqual = 6,
            GreaterEqual = 7,
            Always = 8,
        }

        public enum Cull
        {
            None = 1,
            Cw = 2,
            Ccw = 3,
        }
    }
}
