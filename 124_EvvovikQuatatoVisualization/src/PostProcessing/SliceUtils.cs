/*
 * In-place pixel operations on 16-bit single-channel images, done through raw pointers in unsafe
 * code. Scale multiplies every pixel by a factor and clamps the result. ComputeAverage writes the
 * per-pixel mean of three equally shaped slices into the first slice. Both treat the buffer at
 * ImageDataPtr as Width*Height consecutive ushort values.
 */
using System;
using System.IO;
using VelnoLin.Tools.CppCliLib;
 

namespace Evvovik.Quatato.Visualization.PostProcessing
{
	//==============================================================================================
	public abstract class SliceUtils
	{
		//==============................CORE API        ['..'|a.b('..')|a->m('..'|p)]
		public static unsafe void Scale (Image2DUShortCli image, float scalingFactor)
		{
			IntPtr p0 = image.ImageDataPtr;
			ushort* rgb = (ushort*)p0.ToPointer();
			// Stride is not used here, so the loop only walks Width*Height values from the start
			// of the buffer.
			int len = image.Width * image.Height;
			for (int i = 0; i < len; i++)
			{			
				// Example with factor 1.5: 50000 gives 75000, which is clamped to 65535; 1001
				// gives 1501.5, which the cast truncates to 1501.
				rgb[i] = (ushort)Math.Min(65535, scalingFactor * rgb[i]);
			}
		}
		//==============================================================================================
 



		//==============................CORE API        ['..'|a.b('..')|a->m('..'|p)]
		public static unsafe void ComputeAverage(Image2DUShortCli slice, Image2DUShortCli slice2, Image2DUShortCli slice3)
		{
			// All three slices must match in width, height and stride, or an InvalidDataException
			// is thrown before any pixel is touched.
			if ((slice.Width != slice2.Width) || (slice.Height != slice2.Height)) throw new InvalidDataException("must agree!");
			if ((slice.Width != slice3.Width) || (slice.Height != slice3.Height)) throw new InvalidDataException("must agree!");
			if ((slice.Stride != slice2.Stride) || (slice.Stride != slice3.Stride)) throw new InvalidDataException("must agree!");

            IntPtr p0 = slice.ImageDataPtr;
            IntPtr p1 = slice2.ImageDataPtr;
            IntPtr p2 = slice3.ImageDataPtr;

            if ((p0 == IntPtr.Zero) || (p1 == IntPtr.Zero) || (p2 == IntPtr.Zero))
			{
				throw new InvalidDataException("pointers must not be null, data already disposed?");
			}
		    
		    ushort* rgb0 = (ushort*) p0.ToPointer();
		    ushort* rgb1 = (ushort*) p1.ToPointer();
		    ushort* rgb2 = (ushort*) p2.ToPointer();
		    
			int len = slice.Width * slice.Height; //should be equal
			for (int i = 0; i < len; i++)
			{
				// Widening to ulong keeps the three-value sum, at most 196605, from overflowing.
				ulong value0 = (ulong)rgb0[i];
				ulong value1 = (ulong)rgb1[i];
				ulong value2 = (ulong)rgb2[i];

				// Integer division truncates; for pixels 1, 2 and 2 the sum 5 gives an average of
				// 1.
				ulong avg = (value0 + value1 + value2)/3;

				if (avg > 65535)
				{
					avg = 65535;
				}

				// The first slice is overwritten with the average, while slice2 and slice3 are
				// left unchanged.
				rgb0[i] = (ushort)avg;
			}
		}
		//==============================================================================================
	}
}
