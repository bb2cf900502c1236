/*
 * Picks the mouse cursor for a point-based measurement by looking up its exact runtime type in a
 * table built once in the static constructor; a null measurement or an unlisted type gets the
 * standard cross cursor.
 */
namespace Evvovik.Quatato.Visualization
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Windows.Input;

	using Evvovik.Quatato.Domain;
	using Evvovik.Quatato.Domain.Context;
	using Evvovik.Quatato.Domain.Measurement;
	using Evvovik.Quatato.Visualization.Cursors;
	#endregion

	static class PointBasedMeasurementExtenions
	{
		private static readonly IDictionary<Type, Cursor> _cursorConfiguration;

		public static Cursor ToCursor(this PointBasedMeasurement pointBasedMeasurement)
		{
			if (pointBasedMeasurement == null)
			{
				return System.Windows.Input.Cursors.Cross;
			}

			// The lookup uses the exact type, so a subclass not listed in the table falls back to
			// the cross cursor rather than to its base class's entry.
			Type measurementType = pointBasedMeasurement.GetType();
			if (_cursorConfiguration.ContainsKey(measurementType))
			{
				return _cursorConfiguration[measurementType];
			}
			return System.Windows.Input.Cursors.Cross;
		}

		static PointBasedMeasurementExtenions()
		{
			_cursorConfiguration = new Dictionary<Type, Cursor>
				{
					{  typeof(AngleMeasurement), CustomCursors.ActiveAngleMeasurement },
					{ typeof (DistanceMeasurement), CustomCursors.ActiveDistanceMeasurement },
					{ typeof (LineStripMeasurement), CustomCursors.ActiveFreehandMeasurement },
					{ typeof (PointBasedMeasurement), CustomCursors.ActiveReferenceMeasurement },
					{ typeof (FreeTextContext), CustomCursors.ActiveFreeTextAnnotation }
				};
		}
	}
}
