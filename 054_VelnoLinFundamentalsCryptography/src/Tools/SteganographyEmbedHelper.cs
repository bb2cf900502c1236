using System.Drawing;

namespace VelnoLin.Fundamentals.Cryptography.Tools
{
    public class SteganographyEmbedHelper
    {
        public enum State
        {
            Hiding, 
            Filling_With_Zeros
        }

        public static Bitmap EmbedText(string text, Bitmap bmp) 
        {
            var state = State.Hiding;
            var textCharacterIndex = 0;
            var asciiVal = 0;
            long colorUnitIndex = 0;
            var zeros = 0;
            var r = 0;
            var g = 0;
            var b = 0;
            
            for (var i = 0; i < bmp.Height; ++i) // Rows
            {
                for (var j = 0; j < bmp.Width; ++j) // Columns
                {
                    var currentPixel = bmp.GetPixel(j, i);

                    r = currentPixel.R - currentPixel.R % 2;
                    g = currentPixel.G - currentPixel.G % 2;
                    b = currentPixel.B - currentPixel.B % 2;

                    for (var n = 0; n < 3; ++n) // RGB color bytes
                    {
                        if (colorUnitIndex % 8 == 0)
                        {
                            if (state == State.Filling_With_Zeros && zeros == 8)
                            {
                                if ((colorUnitIndex - 1) % 3 < 2)
                                {
                                    bmp.SetPixel(j, i, Color.FromArgb(r, g, b));
                                }

                                return bmp;
                            }

                            if (textCharacterIndex >= text.Length)
                            {
                                state = State.Filling_With_Zeros;
                            }
                            else
                            {
                                asciiVal = text[textCharacterIndex++];
                            }
                        }

                        var colorUnit = colorUnitIndex % 3;

                        switch (colorUnit)
                        {
                            case 0:
                                {
                                    if (state == State.Hiding)
                                    {
                                        r += asciiVal % 2; // LSB
                                        asciiVal /= 2;
                                    }
                                }
                                break;
                            case 1:
                                {
                                    if(state == State.Hiding)
                                    {
                                        g += asciiVal % 2;
                                        asciiVal /= 2;
                                    }
                                }
                                break;
                            case 2:
                                {
                                    if (state == State.Hiding)
                                    {
                                        b += asciiVal % 2;
                                        asciiVal /= 2;
                                    }

                                    bmp.SetPixel(j, i, Color.FromArgb(r, g, b));
                                }
                                break;
                            default:
                                break;
                        }
                        

                        ++colorUnitIndex;

                        if (state == State.Filling_With_Zeros)
                        {
                            ++zeros;
                        }
                    }
                }
            }

            return bmp;
        }

        public static int reverseBits(int n)
        {
            int reversed = 0;
            for (int i = 0; i < 8; ++i)
            {
                reversed = reversed * 2 + n % 2;
                n /= 2;
            }
            return reversed;
        }
    }
}
