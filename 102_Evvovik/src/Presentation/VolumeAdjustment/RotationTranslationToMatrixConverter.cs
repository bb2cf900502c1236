/*
 * Turns six multi-binding values into a WPF Matrix that rotates by the given angle about a pivot
 * point, then shifts by the translation minus the center offset. Only the first four values feed
 * the result; conversion is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

// ReSharper disable PossibleNullReferenceException

namespace Evvovik.Presentation.VolumeAdjustment;

public class RotationTranslationToMatrixConverter : IMultiValueConverter
{
	#region --- IMultiValueConverter ---

	public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		// The last two values are type-checked but never read, so they only gate the conversion.
		if (values[0] is not double ||
		    values[1] is not Vector ||
		    values[2] is not Point ||
		    values[3] is not Vector ||
		    values[4] is not IMediaFrameVolPanoramaViewModel ||
		    values[5] is not PanoramaCurveEditorViewModel)
		{
			// DoNothing leaves the bound target at its current value instead of resetting it.
			return Binding.DoNothing;
		}

		var angleInDegrees = (double)values[0];
		var translateVector = (Vector)values[1];
		var rotatePos = (Point)values[2];
		var centerOfRotation = (Vector)values[3];

		var matrix = new Matrix();
		matrix.RotateAt(angleInDegrees, rotatePos.X, rotatePos.Y);
		// For example, translation (10,5) with center (4,2) adds (6,3) to the offset after
		// rotation.
		translateVector -= centerOfRotation;
		matrix.OffsetX += translateVector.X;
		matrix.OffsetY += translateVector.Y;
		return matrix;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotSupportedException("ConvertBack is not supported");
	}

	#endregion
}
