/*
 * Follows a left-button drag on the attached element, with all positions measured in the
 * application's main window coordinates. A press records the element's top-left corner and the
 * mouse position, then captures the mouse. While the mouse stays captured, each move computes the
 * offset since the last seen position and makes that position the new start. Releasing the button
 * releases capture, which ends the tracking.
 */
namespace Evvovik.MediaDisplay
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    public class DragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The element's top-left corner in main window coordinates, recorded at each press.
        /// </summary>
        private Point elementStartPosition;

        /// <summary>
        /// The last mouse position seen, in main window coordinates, updated on every tracked move.
        /// </summary>
        private Point mouseStartPosition;

        private TranslateTransform transform;

        public DragBehavior()
        {
            transform = new TranslateTransform();
        }

        private Window parent; //the MainWindow

        protected override void OnAttached()
        {
            // The main window is read once, at attach time, and every later position is measured
            // against it.
            parent = Application.Current.MainWindow;
            System.Console.WriteLine(this.AssociatedObject.DataContext);
            this.AssociatedObject.IsMouseCapturedChanged += new System.Windows.DependencyPropertyChangedEventHandler(OnCaptureChange);
            this.AssociatedObject.MouseMove += new MouseEventHandler(OnMouseMove);
            this.AssociatedObject.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            this.AssociatedObject.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
        }
        //Start dragging
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Translating the origin gives the element's top-left corner relative to the main
            // window.
            elementStartPosition = this.AssociatedObject.TranslatePoint(new Point(), parent);
            mouseStartPosition = e.GetPosition(parent);
            System.Console.WriteLine("MouseLeftButtonDown at " + mouseStartPosition.ToString());
            // Capture keeps move and release events coming to this element even after the pointer
            // leaves it, and OnMouseMove checks for it.
            AssociatedObject.CaptureMouse();
            e.Handled = true;
        }

        private void OnCaptureChange(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            System.Console.WriteLine("Capture changed." + sender?.ToString() + " to " + e.NewValue?.ToString());
        }

        //Dragging
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only while a press on this element holds capture.
            if (!(AssociatedObject.IsMouseCaptured)) return;
            Point mouseNewPosition = e.GetPosition(parent);
            System.Console.WriteLine("MouseMoved to " + mouseNewPosition.ToString());
            //Calculate vector
            Vector diff = mouseNewPosition - mouseStartPosition;

            // Moving the start forward makes each diff the step since the previous move, not the
            // total since the press.
            mouseStartPosition = mouseNewPosition;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Console.WriteLine("MouseLeftButtonUp");
            //Stop dragging
            AssociatedObject.ReleaseMouseCapture();
        }

    }
}
