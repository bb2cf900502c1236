/*
 * Presents a length measurement annotation in the object browser and shows its length in physical
 * units. CurrentValue converts the raw model length through the model's LengthUnit on each read.
 * The constructor subscribes to the model so that a change to either the length or the unit
 * re-raises CurrentValue.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class LengthMeasurementAnnotationViewModel : AnnotationViewModel
    {
        private readonly Brush _typeIcon;
        private readonly ILengthMeasurementModelBase _annotation;
        
        internal LengthMeasurementAnnotationViewModel(ILengthMeasurementModelBase annotation, Action removeAnnotation, Action annotationSelected)
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            PickedColor = Color;
            _typeIcon = Application.Current?.TryFindResource("UIControls_IconMeasurement") as Brush;
            _annotation.PropertyChanged += OnLengthMeasurementAnnotationChanged;
        }

        public override Brush TypeIcon => _typeIcon;

        public override string CurrentValue
        {
            get
            {
                var value = _annotation.LengthUnit.MapRawToPhysical(_annotation.Length);
                // The value is formatted with two decimals in the current culture, then a space
                // and the unit's display text. For example, a physical value of 3.5 gives "3.50"
                // followed by the unit.
                return value.ToString("F2") + " " + _annotation.LengthUnit.LogicalUnit.ToDisplayText();
            }
        }

        public override bool HasDetailsContent => false;

        private void OnLengthMeasurementAnnotationChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Both branches raise the same notification because the shown text depends on both
            // length and unit. Other property changes are ignored.
            if (propertyChangedEventArgs.PropertyName.Equals(nameof(ILengthMeasurementModelBase.Length)))
            {
                RaisePropertyChanged(nameof(CurrentValue));
            }
            else if (propertyChangedEventArgs.PropertyName.Equals(nameof(ILengthMeasurementModelBase.LengthUnit)))
            {
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }
    }
}
