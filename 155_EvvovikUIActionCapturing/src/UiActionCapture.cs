/*
 * Watches WPF input on the creating thread and, after each left-button release with a source,
 * reports where the click landed. The clicked element's visual-tree branch is gathered root-first
 * by GetElementBranch. The handler then emits the screen position of the mouse, one line per
 * element with its name, automation id, type string and screen-space corners, and a closing empty
 * line. Each line goes both to the logger and to ActionCaptured subscribers. Any exception in the
 * handler is caught and dropped.
 */
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Automation;

namespace Evvovik.UIActionCapturing
{
    public class UiActionCapture
    {
        private ILogger _logger;

        public event Action<Object, ActionCapturedEventArgs> ActionCaptured;

		protected void RaiseActionCaptured(String msg)
		{
			ActionCaptured?.Invoke(this, new ActionCapturedEventArgs(msg));
		}

		/// <summary>
		/// Every captured line is written to the log and raised as an event in the same call, so
		/// subscribers see the lines in log order.
		/// </summary>
		private void LogMessage(String msg)
		{
			_logger.Info(msg);
			RaiseActionCaptured(msg);
		}

        /// <summary>
        /// InputManager.Current belongs to the calling thread, so an instance must be created on
        /// the UI thread whose input is to be captured.
        /// </summary>
        public UiActionCapture()
        {
            _logger = LoggerService.GetInstance().GetLogger(GetType());

            InputManager.Current.PreProcessInput += Current_PreProcessInput;
            InputManager.Current.PostProcessInput += Current_PostProcessInput;
        }

        private void Current_PostProcessInput(object sender, ProcessInputEventArgs e)
        {
            try
            {
                if (e.StagingItem.Input is MouseButtonEventArgs)
                {
                    var mouseEventArgs = (MouseButtonEventArgs)e.StagingItem.Input;
                    if (mouseEventArgs.ChangedButton == MouseButton.Left &&
                        mouseEventArgs.ButtonState == MouseButtonState.Released &&
                        mouseEventArgs.Source != null)
                    {
                        var branchElements = new List<FrameworkElement>();
                        // A Source that is not a FrameworkElement leaves the list empty, and the
                        // null check below then skips all logging.
                        GetElementBranch(mouseEventArgs.Source as FrameworkElement, branchElements);
                        Window mainWindow = Application.Current.MainWindow;
                        Point mousePoint = Mouse.GetPosition(mainWindow);

                        // The position is read relative to the main window, then converted to
                        // screen coordinates.
                        mousePoint = mainWindow.PointToScreen(mousePoint);

                        // The first entry is the topmost FrameworkElement ancestor, used as the
                        // common reference for every element's bounds.
                        FrameworkElement baseVisual = branchElements.FirstOrDefault();
                        var visual = baseVisual;

                        // PointToScreen throws when a visual has no presentation source, so this
                        // check guards the conversions below.
                        if (visual != null && PresentationSource.FromVisual(visual) != null)
                        {
                            LogMessage(String.Format("(Screen, {0})->", mousePoint));
                            foreach (var element in branchElements)
                            {
                                // Corners are mapped into the root's space, then to the screen.
                                // For example, an element at (10,20) inside the root with size
                                // 100x30 gives (10,20) and (110,50) before screen conversion.
                                var topLeft = element.TransformToVisual(visual).Transform(new Point(0, 0));                              
                                topLeft = baseVisual.PointToScreen(topLeft);
                                var bottomRight = element.TransformToVisual(visual).Transform(new Point(element.ActualWidth, element.ActualHeight));

                                bottomRight = baseVisual.PointToScreen(bottomRight);
                                var automationId = AutomationProperties.GetAutomationId(element);

                                LogMessage(String.Format("({0}, {1}, {2}, ({3};{4}))", element.Name, automationId, element, topLeft, bottomRight));

							}
                            // The empty line separates one click's block from the next.
                            LogMessage("");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The method recurses to the parent before adding the element, so the list ends up
        /// root-first with the clicked element last. The walk stops at the first parent that is not
        /// a FrameworkElement, so that ancestor and everything above it are left out.
        /// </summary>
        private void GetElementBranch(FrameworkElement element, List<FrameworkElement> branchElements)
        {
            if (element == null)
            {
                return;
            }

            var parent = VisualTreeHelper.GetParent(element) as FrameworkElement;

            if(parent != null)
            {
                GetElementBranch(parent, branchElements);                
            }

            branchElements.Add(element);
        }

        private void Current_PreProcessInput(object sender, PreProcessInputEventArgs e)
        { }
    }
}
