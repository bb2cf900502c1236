/*
 * Adds scale and crop handle adorners over the element the behavior is attached to, and shows them
 * only while the element's attached IsEditable value is true. Each adorner's Visibility is bound
 * to that value through a shared BooleanToVisibilityConverter. If the element has no adorner layer
 * yet, the setup waits for the element's Loaded event and then tries again. Detaching removes both
 * adorners, clears their bindings and resets the fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interactivity;
using Evvovik.MediaDisplay.FrameCrop;
using Evvovik.MediaDisplay.FrameScale;

namespace Evvovik.MediaDisplay
{
    public class FrameEditBehavior : Behavior<FrameworkElement>
    {
        #region Properties

        // Dependency Property 
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.RegisterAttached("IsEditable", typeof(bool), typeof(FrameEditBehavior), new UIPropertyMetadata(false));

        #endregion Properties

        /// <summary>
        /// This converter is shared by every instance and is created once in the static
        /// constructor, so it exists before any binding uses it.
        /// </summary>
        private static BooleanToVisibilityConverter _booleanToVisibilityConverter;
        private FrameCropAdorner _cropAdorner;
        private FrameScaleAdorner _scaleAdorner;

        #region Get Dependency Properties

        public static bool GetIsEditable(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsEditableProperty);
        }

        public static void SetIsEditable(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsEditableProperty, value);
        }

        #endregion Get Dependency Properties

        #region Attach Detach

        protected override void OnAttached()
        {
            base.OnAttached();

            // Returns null when the element has no adorner decorator above it yet, for example
            // before it joins the visual tree. In that case the handles are created once the
            // element has loaded.
            var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);

            if (adornerLayer != null)
            {
                _scaleAdorner = new FrameScaleAdorner(AssociatedObject);
                BindToIsEditable(_scaleAdorner);
                adornerLayer.Add(_scaleAdorner);

                _cropAdorner = new FrameCropAdorner(AssociatedObject);
                BindToIsEditable(_cropAdorner);
                adornerLayer.Add(_cropAdorner);
            }
            else
                AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself so it runs only once. The null check skips setup if
            // the adorners already exist. If the layer is still missing, OnAttached subscribes
            // again.
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            if (_scaleAdorner == null)
                OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Detaching can happen before Loaded fires, so the handler is removed to stop setup
            // from running on a detached behavior.
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            var adornerLayer = (AdornerLayer)AdornerLayer.GetAdornerLayer(AssociatedObject);

            if (adornerLayer != null)
            {
                if (_cropAdorner != null)
                    adornerLayer.Remove(_cropAdorner);
                if (_scaleAdorner != null)
                    adornerLayer.Remove(_scaleAdorner);
            }

            // Bindings are cleared even when no adorner layer is found, so the adorners stop
            // tracking the element.
            if (_cropAdorner != null)
                BindingOperations.ClearAllBindings(_cropAdorner);
            if (_scaleAdorner != null)
                BindingOperations.ClearAllBindings(_scaleAdorner);
            _cropAdorner = null;
            _scaleAdorner = null;
        }

        #endregion

        private void BindToIsEditable(FrameworkElement adorner)
        {
            // The path is built from the DependencyProperty object itself, so the attached
            // property resolves without a string path.
            Binding binding = new Binding(){Path = new PropertyPath(IsEditableProperty)};
            binding.Source = AssociatedObject;
            // OneWay means Visibility follows IsEditable (true shows the adorner, false collapses
            // it) and never writes back.
            binding.Mode = BindingMode.OneWay;
            binding.Converter = _booleanToVisibilityConverter;
            adorner.SetBinding(UIElement.VisibilityProperty, binding);
        }

        static FrameEditBehavior()
        {
            _booleanToVisibilityConverter = new BooleanToVisibilityConverter();
        }

		public FrameEditBehavior() {
		}
    }
}
