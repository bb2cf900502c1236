/*
 * Presents a free-text annotation in the object browser and shows a shortened, one-line form of
 * its text as the current value. The constructor subscribes to the model's PropertyChanged so that
 * Text edits re-raise CurrentValue. The getter recomputes that value from the live text on each
 * read.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class FreeTextAnnotationViewModel : AnnotationViewModel
    {
        private readonly Brush _typeIcon;
        private readonly IFreeTextAnnotationModel _annotation;

        internal FreeTextAnnotationViewModel(IFreeTextAnnotationModel annotation, Action removeAnnotation, Action annotationSelected)
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            PickedColor = Color;
            _annotation.PropertyChanged += OnAnnotationPropertyChanged;
            _typeIcon = Application.Current?.TryFindResource("UIControls_IconTextAnnotation") as Brush;
        }

        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Whenever the annotation’s text changes, notify the UI
            if(args.PropertyName == nameof(IFreeTextAnnotationModel.Text))
            {
                // Only the property name is raised; CurrentValue reads the text again when the
                // binding asks for it.
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }

        public override Brush TypeIcon => _typeIcon;
        
        // Compute “CurrentValue” from the annotation’s Text
        public override string CurrentValue 
            => GetDisplayText(_annotation.Text);
        
        private static string GetDisplayText(string annotationText)
        {
            // Null or empty text shows as "-". Whitespace-only text passes this check and becomes
            // a single space.
            if (string.IsNullOrEmpty(annotationText))
            {
                return "-";
            }
            
            // Collapse line breaks and other whitespace runs into a single space
            string singleLine = Regex.Replace(annotationText, @"[\r\n\s]+", " ");

            // If its too long, cut it off at 18 characters and append "..."
            if (singleLine.Length > 18)
            {
                // A 25-character line becomes its first 18 characters plus "...", 21 characters in
                // all. Leading and trailing spaces are kept, not trimmed.
                return singleLine.Substring(0, 18) + "...";
            }

            return singleLine;
        }

        public override bool HasDetailsContent => false;
    }
}
