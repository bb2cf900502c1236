using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
    /// <summary>
    /// Pixel shader effect that mixes an element's colours with their grey value:
    /// colour * DesaturationFactor + grey * (1 - DesaturationFactor). A factor of 1 keeps the
    /// colours, 0 shows the element in grey; the odontogram uses it to pale unselected teeth.
    /// </summary>
    public class GrayscaleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

        /// <summary>
        /// Passed to the shader as constant register c0.
        /// </summary>
        public static readonly DependencyProperty DesaturationFactorProperty =
            DependencyProperty.Register("DesaturationFactor", typeof(double), typeof(GrayscaleEffect),
                new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        // One frozen shader serves every instance.
        private static readonly PixelShader Shader = CreateShader();

        public GrayscaleEffect()
        {
            PixelShader = Shader;

            UpdateShaderValue(InputProperty);
            UpdateShaderValue(DesaturationFactorProperty);
        }

        public Brush Input
        {
            get => (Brush)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }

        public double DesaturationFactor
        {
            get => (double)GetValue(DesaturationFactorProperty);
            set => SetValue(DesaturationFactorProperty, value);
        }

        /// <summary>
        /// Builds the pixel shader from its shader model 2.0 byte code, the token stream of:
        /// <code>
        /// ps_2_0
        /// def c1, 0.3, 0.59, 0.11, 0      // luminance weights
        /// dcl t0.xy
        /// dcl_2d s0
        /// texld r0, t0, s0                // colour of the input
        /// dp3 r1.x, r0, c1                // its grey value
        /// lrp r2.xyz, c0.x, r0, r1.x      // c0.x * colour + (1 - c0.x) * grey
        /// mov r2.w, r0.w                  // alpha unchanged
        /// mov oC0, r2
        /// </code>
        /// </summary>
        private static PixelShader CreateShader()
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(0xFFFF0200u);                                   // ps_2_0

                writer.Write(0x05000051u); writer.Write(0xA00F0001u);         // def c1, ...
                writer.Write(0.3f); writer.Write(0.59f); writer.Write(0.11f); writer.Write(0f);

                writer.Write(0x0200001Fu); writer.Write(0x80000000u); writer.Write(0xB0030000u); // dcl t0.xy
                writer.Write(0x0200001Fu); writer.Write(0x90000000u); writer.Write(0xA00F0800u); // dcl_2d s0

                writer.Write(0x03000042u); writer.Write(0x800F0000u);         // texld r0, t0, s0
                writer.Write(0xB0E40000u); writer.Write(0xA0E40800u);

                writer.Write(0x03000008u); writer.Write(0x80010001u);         // dp3 r1.x, r0, c1
                writer.Write(0x80E40000u); writer.Write(0xA0E40001u);

                writer.Write(0x04000012u); writer.Write(0x80070002u);         // lrp r2.xyz, c0.x, r0, r1.x
                writer.Write(0xA0000000u); writer.Write(0x80E40000u); writer.Write(0x80000001u);

                writer.Write(0x02000001u); writer.Write(0x80080002u); writer.Write(0x80FF0000u); // mov r2.w, r0.w
                writer.Write(0x02000001u); writer.Write(0x800F0800u); writer.Write(0x80E40002u); // mov oC0, r2

                writer.Write(0x0000FFFFu);                                   // end
                writer.Flush();

                var shader = new PixelShader();
                stream.Position = 0;
                shader.SetStreamSource(stream);
                shader.Freeze();
                return shader;
            }
        }
    }
}
