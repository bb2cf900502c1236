/*
 * Shows SelectedContent when it is set and otherwise falls back to DefaultContent, by writing the
 * chosen value into the inherited Content property. Changes to either source property run one
 * shared callback that recomputes Content, while direct changes to Content and template
 * application replace a null value with DefaultContent. The two command properties are only stored
 * and read back here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls.ContentSelectControl
{
    [TemplatePart(Name = "PART_DeleteButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_EditButton", Type = typeof(Button))]
    public class ContentSelectControl : ContentControl
    {
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(nameof(DeleteCommand), typeof(ICommand), typeof(ContentSelectControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DefaultContentProperty =
            DependencyProperty.Register(nameof(DefaultContent), typeof(object), typeof(ContentSelectControl), new PropertyMetadata(null, HandleContentChanged));

        public static readonly DependencyProperty SelectedContentProperty =
            DependencyProperty.Register(nameof(SelectedContent), typeof(object), typeof(ContentSelectControl), new PropertyMetadata(null, HandleContentChanged));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register(nameof(EditCommand), typeof(ICommand), typeof(ContentSelectControl),
                new PropertyMetadata(null));

        static ContentSelectControl()
        {
            // Points the default style lookup at this type, so the theme style keyed by
            // ContentSelectControl is used rather than the ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentSelectControl), new FrameworkPropertyMetadata(typeof(ContentSelectControl)));
        }

        public object? DefaultContent
        {
            get => GetValue(DefaultContentProperty);
            set
            {
                SetValue(DefaultContentProperty, value);
            }
        }

        public object? SelectedContent
        {
            get => GetValue(SelectedContentProperty);
            set
            {
                SetValue(SelectedContentProperty, value);
            }
        }

        public ICommand? DeleteCommand
        {
            get => (ICommand?)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public ICommand? EditCommand
        {
            get => (ICommand?)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Passing the current Content as both old and new reruns the null-to-DefaultContent
            // substitution once the template is applied.
            OnContentChanged(Content, Content);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Assigning Content re-enters this override with the substituted value, which then
            // equals the current value, so no further change follows; this path looks only at
            // DefaultContent, not SelectedContent.
            Content = newContent ?? DefaultContent;
        }

        private static void HandleContentChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is ContentSelectControl control)
            {
                // SelectedContent takes priority: with SelectedContent null and DefaultContent
                // "Empty", Content becomes "Empty" until SelectedContent is set.
                control.Content = control.SelectedContent ?? control.DefaultContent;
            }
        }
    }
}
