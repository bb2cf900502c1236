/*
 * Presents a free-line drawing annotation in the object browser with a fixed icon and no current
 * value or details.
 */
using System;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class FreeLineDrawingAnnotationViewModel : AnnotationViewModel
    {
        private readonly Brush _typeIcon;
        private readonly IFreeLineDrawingAnnotationModel _annotation;

        internal FreeLineDrawingAnnotationViewModel(IFreeLineDrawingAnnotationModel annotation, Action removeAnnotation,
            Action annotationSelected)
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            // Seeds PickedColor from the base class's Color at construction.
            PickedColor = Color;
            // This is null when no application is running or when the resource is missing or is
            // not a Brush.
            _typeIcon = Application.Current?.TryFindResource("UIControls_IconFreeLineDrawing") as Brush;
        }

        public override Brush TypeIcon => _typeIcon;

        /// <summary>
        /// This value is constant, so no model change handler is attached here.
        /// </summary>
        public override string CurrentValue => "-";

        public override bool HasDetailsContent => false;
    }
}
