/*
 * Wraps an angle measurement annotation for the object browser, showing its angle as text with two
 * decimals and a degree sign. The constructor subscribes to the model's change events, so a later
 * change to the angle is pushed to the display; other property changes are not forwarded by this
 * class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class AngleMeasurementAnnotationViewModel : AnnotationViewModel
    {
        #region Fields

        private readonly IAngleMeasurementModel _annotation;
        private readonly Brush _typeIcon;

        #endregion
        #region Ctor

        internal AngleMeasurementAnnotationViewModel(IAngleMeasurementModel annotation,
            Action removeAnnotation, Action annotationSelected)
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            _annotation.PropertyChanged += OnAngleMeasurementAnnotationChanged;

            // Resolves to null when there is no running application or no resource with this key,
            // leaving the icon empty.
            _typeIcon = Application.Current?.TryFindResource("UIControls_IconMeasurementAngle") as Brush;
            PickedColor = Color;
        }
        #endregion

        public override Brush TypeIcon => _typeIcon;

        public override string CurrentValue
        {
            get
            {
                var angle = _annotation.Angle;

                // Uses the current culture's decimal separator: an angle of 45.678 shows as
                // "45.68°".
                return angle.ToString("F2") + "°";
            }
        }

        public override bool HasDetailsContent => false;

        private void OnAngleMeasurementAnnotationChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {

            // Every property name other than Angle returns here, so only the displayed value is
            // refreshed.
            if (!propertyChangedEventArgs.PropertyName.Equals("Angle"))
                return;
            // Only update the Measurement
            RaisePropertyChanged(nameof(CurrentValue));
        }
    }
}
