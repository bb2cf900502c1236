using System;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization.Cursors
{
    /// <summary>
    /// Provides access to custom cursors.
    /// </summary>
    public class CustomCursors
    {
        /// <summary>
        /// Gets the arrow strongCursor.
        /// </summary>
        public static Cursor Arrow { get; private set; }
        /// <summary>
        /// Gets the NotAllowedInteraction strongCursor.
        /// </summary>
        public static Cursor NotAllowedInteraction { get; private set; }
        /// <summary>
        /// Gets the XY plane strongCursor.
        /// </summary>
        public static Cursor ZPlane { get; private set; }
        /// <summary>
        /// Gets the horizontal tilt strongCursor.
        /// </summary>
        public static Cursor TiltHorizontal { get; private set; }
        /// <summary>
        /// Gets the vertical tilt strongCursor.
        /// </summary>
        public static Cursor TiltVertical { get; private set; }
        /// <summary>
        /// Gets the distance measurement strongCursor.
        /// </summary>
        public static Cursor ActiveDistanceMeasurement { get; private set; }
        /// <summary>
        /// Gets the inactive distance measurement strongCursor.
        /// </summary>
        public static Cursor InactiveDistanceMeasurement { get; private set; }
        /// <summary>
        /// Gets the angle measurement strongCursor.
        /// </summary>
        public static Cursor ActiveAngleMeasurement { get; private set; }
        /// <summary>
        /// Gets the inactive angle measurement strongCursor.
        /// </summary>
        public static Cursor InactiveAngleMeasurement { get; private set; }
        /// <summary>
        /// Gets the freehand measurement strongCursor.
        /// </summary>
        public static Cursor ActiveFreehandMeasurement { get; private set; }
        /// <summary>
        /// Gets the inactive freehand measurement strongCursor.
        /// </summary>
        public static Cursor InactiveFreehandMeasurement { get; private set; }
        /// <summary>
        /// Gets the reference measurement strongCursor.
        /// </summary>
        public static Cursor ActiveReferenceMeasurement { get; private set; }
        /// <summary>
        /// Gets the inactive reference measurement strongCursor.
        /// </summary>
        public static Cursor InactiveReferenceMeasurement { get; private set; }
        /// <summary>
        /// Gets the freetext annotation strongCursor.
        /// </summary>
        public static Cursor ActiveFreeTextAnnotation => System.Windows.Input.Cursors.IBeam;
        /// <summary>
        /// Gets the inactive freetext annotation strongCursor.
        /// </summary>
        public static Cursor InactiveFreeTextAnnotation => System.Windows.Input.Cursors.No;
        /// <summary>
        /// Gets the open hand strongCursor.
        /// </summary>
        public static Cursor HandOpen { get; private set; }
        /// <summary>
        /// Gets the closed hand strongCursor.
        /// </summary>
        public static Cursor HandClose { get; private set; }
        /// <summary>
        /// Gets the three dimension rotate strongCursor.
        /// </summary>
        public static Cursor Rotate3D { get; private set; }
        /// <summary>
        /// Gets the two dimension rotate strongCursor.
        /// </summary>
        public static Cursor Rotate2D { get; private set; }

        /// <summary>
        /// Loads the strongCursor using the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns></returns>
        private static Cursor LoadCursor(string location)
        {
            Cursor cursor = null;
            try
            {
                // Builds a relative pack URI into this assembly's embedded resources, so the
                // cursor files must be compiled as resources of this assembly. A null result from
                // GetResourceStream leaves the stream null, and the using block accepts that.
                using (var stream = Application.GetResourceStream(new Uri(
                    $"/{typeof(CustomCursors).Assembly.GetName().Name};component/{location}", UriKind.Relative))?.Stream)
                {
                    // A missing resource yields no stream. The cursor then stays null and falls
                    // through to the fallback below.
                    if (null != stream)
                        cursor = new Cursor(stream);
                }
            }
            catch (Exception)
            {
                // Any load failure, such as a malformed cursor file, is swallowed here so the
                // static constructor does not throw and make the whole class unusable.
                cursor = null;    
            }
            // Callers never see an exception from a bad or missing file; they get Arrow's current
            // value instead.
            return cursor ?? Arrow;
        }

        /// <summary>
        /// Initializes static members of the <see cref="CustomCursors"/> class.
        /// </summary>
        static CustomCursors()
        {
            // Each cursor is loaded once, when the class is first touched. Properties not assigned
            // here keep their default value.
            ZPlane = LoadCursor("Resources/Cursors/cursor_center_point_2.cur");
            TiltHorizontal = LoadCursor("Resources/Cursors/cursor_flip_horisontal.cur");
            TiltVertical = LoadCursor("Resources/Cursors/cursor_flip_vertical.cur");
            Rotate3D = LoadCursor("Resources/Cursors/cursor_rotate_3d.cur");
            Rotate2D = LoadCursor("Resources/Cursors/cursor_rotate_2d.cur");
            HandClose = LoadCursor("Resources/Cursors/cursor_hand_2.cur");
            ActiveAngleMeasurement = LoadCursor("resources/cursors/cursor_angle_active.cur");
            ActiveDistanceMeasurement = LoadCursor("resources/cursors/cursor_calc_active.cur");
            InactiveDistanceMeasurement = LoadCursor("resources/cursors/cursor_calc_inactive.cur");
            ActiveFreehandMeasurement = LoadCursor("resources/cursors/cursor_reference_active.cur");
            ActiveReferenceMeasurement = LoadCursor("resources/cursors/cursor_reference_2_active.cur");
            // This uses a stock system cursor and needs no resource, so it cannot hit the
            // fallback.
            NotAllowedInteraction = System.Windows.Input.Cursors.No;
        }
    }
}
